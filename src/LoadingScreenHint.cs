/*
 * Shows a random loading-screen hint by setting a term on the Localize component.
 */
using UnityEngine;
using I2.Loc;

public class LoadingScreenHint : MonoBehaviour {

	public Localize localize;
    public LanguageSource languageSource;
    private TermData randomHint;

	// Use this for initialization
	void Start () {
		// The int overload excludes 12, so this gives 1 to 11.
		int rand = UnityEngine.Random.Range(1, 12);
        string term = null;

        // Single digits get a leading zero: 7 gives Hints/loc_hint_07, while 11 gives
        // Hints/loc_hint_11.
        if (rand < 10) term = "Hints/loc_hint_0" + rand.ToString();
        else term = "Hints/loc_hint_" + rand.ToString();

        randomHint = languageSource.GetTermData(term);
		localize.SetTerm(randomHint.Term, string.Empty);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
