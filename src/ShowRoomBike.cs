using UnityEngine;

/// <summary>
/// Holds the single showroom display point and the bike currently on it; a second instance destroys
/// itself in Awake.
/// </summary>
public class ShowRoomBike : MonoBehaviour {

    public static ShowRoomBike instance = null;
    private static GameObject currentBike;

    private float idleTimer;
    

    void Awake()  {

        if (instance == null)  {

            instance = this;

        } else  {

            Destroy(gameObject);  

        }
    }

    public static void SetTemporaryBike(GameObject bike)  {

        // Don't want to do all this if we don't have a showroom loaded
        if (instance != null)  {

            if (currentBike != null)  {

                GameObject.Destroy(currentBike);

            }

            // Cancel any pending reveal so a quickly swapped bike isn't shown early by the
            // previous timer.
            instance.CancelInvoke("UpdateBikeAfterTPose");

            currentBike = bike;
            bike.transform.position = instance.transform.position;
            bike.transform.rotation = instance.transform.rotation;
            bike.transform.localScale = instance.transform.localScale;


            // this will place the bike in the menu state, and then once the SMR are activated, it'll play our desired one
            bike.GetComponent<Animator>().Play("MenuBuyState");

            // Renderers stay hidden for one second so the bike isn't seen in its default pose
            // before the menu animation takes over.
            SkinnedMeshRenderer[] smr = bike.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < smr.Length; i++)  {

                smr[i].enabled = false;
            }

            instance.Invoke("UpdateBikeAfterTPose", 1.0f);
        }
    }


    public void UpdateBikeAfterTPose()  {

        // The bike may have been destroyed or replaced in the meantime.
        if (currentBike == null)  {

            return;
        }

        SkinnedMeshRenderer[] smr = currentBike.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < smr.Length; i++)  {

            smr[i].enabled = true;
        }

    }

    
	void Update()  {

    }
}
