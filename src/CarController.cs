/*
 * Reacts to the car's collisions. Entering a hole fails the mission, and bumping balls or other
 * cars briefly raises drag, counts a hit and plays a matching sound.
 */
using UnityEngine;

public class CarController : MonoBehaviour
{
    Rigidbody rb;
    string Hole = "Hole";
    string Balls = "Balls";
    string Cars = "Cars";
    bool canColEnter = true;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag(Hole))
        {
            GameManager.instance.MissionFail(0);
        }
    }

    void OnCollisionEnter(Collision col)
    {

        if (col.gameObject.CompareTag(Balls) || col.gameObject.CompareTag(Cars))
        {
            // Each bump schedules drag to return to zero half a second later, so the car slows
            // briefly and then rolls freely.
            Invoke("RecalculateDrag",0.5f);
            rb.drag=5f;
            // Works as a half-second cooldown: at most one hit is counted per window, and only
            // impacts faster than 1 unit per second count.
            if(this.canColEnter)
                if (col.relativeVelocity.magnitude > 1f)
                {
                    this.canColEnter=false;
                    GameManager.instance.UpdateTargetHitsText();
                    Invoke("EnableColEnter",0.5f);
                    if(col.gameObject.CompareTag(Balls))
                    {
                        SoundManager.instance.PlayOneShotClip(SoundManager.instance.ballHit );
                    }else if(col.gameObject.CompareTag(Cars))
                    {
                        SoundManager.instance.PlayOneShotClip(SoundManager.instance.carHit );
                    }
                }
        }

    }

    void RecalculateDrag()
    {
        rb.drag = 0;
    }

    void EnableColEnter()
    {
        this.canColEnter = true;
    }
}
