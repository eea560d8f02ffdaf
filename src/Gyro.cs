/*
 * Tilts this object by a tenth of how far the device has rotated since a baseline gyro reading,
 * which is taken one second after Start.
 */
using UnityEngine;

public class Gyro : MonoBehaviour {

    private Quaternion invBaseGyro;
    private Quaternion baseObj;
    private Quaternion diff;
    private Quaternion currentGyro;
    private bool gactive;

    // Use this for initialization
    void Awake()  {

        Input.gyro.enabled = true;
    }

    void Start()
    {
        invBaseGyro = new Quaternion(0, 0, 0, 0);
        baseObj = transform.rotation;
        Invoke("GyroStart", 1.0f);
    }

    void GyroStart()
    {
        gactive = true;
        // Uses the same z and w negation as Update, so the baseline and later readings are
        // comparable; the inverse lets Update get the rotation since this moment.
        invBaseGyro = Quaternion.Inverse(new Quaternion(Input.gyro.attitude.x, Input.gyro.attitude.y, -Input.gyro.attitude.z, -Input.gyro.attitude.w));

    }
	
	// Update is called once per frame
	void Update () {

            if (gactive)
            {
                currentGyro = new Quaternion(Input.gyro.attitude.x, Input.gyro.attitude.y, -Input.gyro.attitude.z, -Input.gyro.attitude.w);

                diff = invBaseGyro * currentGyro;
                // Slerp with 0.1 applies 10% of that rotation, so a 30 degree device tilt turns
                // the object about 3 degrees away from baseObj.
                transform.rotation = baseObj * Quaternion.Slerp(Quaternion.identity, diff, 0.1f);
            }
	}

    void OnEnable()
    {
        baseObj = transform.rotation;
    }
}
