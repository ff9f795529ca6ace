/*
 * Tracks a ball that can be potted or knocked out of play. Its first entry into a hole trigger
 * plays that hole's coin particles and a sound, updates the potted count and destroys the ball ten
 * seconds later. Touching a boundary resets it to its start pose two seconds later, and player
 * hits push it.
 */
using UnityEngine;

public class BallsController : MonoBehaviour
{
    bool isPotted;
    Vector3 startPos;
    Quaternion startRot;
    Rigidbody rb;
    string Hole = "Hole";
    string Boundary = "Boundary";
    string Player = "Player";
    // Start is called before the first frame update
    void Start()
    {
        startPos=transform.position;
        // Raised two units so a reset ball is placed above its original spot.
        startPos.y += 2f;
        startRot = transform.rotation;
        rb = GetComponent<Rigidbody>();
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag(Hole))
        {
            if(!isPotted)
            {
                // Set first so later hole triggers during the ten-second delay are ignored.
                isPotted=true;
                col.GetComponent<HoleScript>().psCoins.Play();
                SoundManager.instance.PlayOneShotClip(SoundManager.instance.coinPickClip);
                Destroy(gameObject,10f);
                GameManager.instance.UpdateBallsPottedText();
            }
        }
        else if(col.CompareTag(Boundary))
        {
            Invoke("Reposition",2f);
        }
    }

    void OnCollisionEnter(Collision col)
    {

        if(col.gameObject.CompareTag(Player))
        {
            // A relative speed of 3 gives a force of 150.
            this.rb.AddForce(col.contacts[0].otherCollider.transform.forward * col.relativeVelocity.magnitude * 50f );
           
        }
        
    }

    void Reposition()
    {
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        transform.position=startPos;
        transform.rotation = startRot;
    }
}
