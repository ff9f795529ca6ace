/*
 * Eases the camera toward a target pivot's rotation each frame. A left-mouse drag turns the target
 * by the horizontal mouse movement; otherwise the target spins steadily.
 */
using UnityEngine;

public class CamRotate : MonoBehaviour
{
    public Transform camObj, target;
    public float speed;
    Vector3 prevPos;
    // Update is called once per frame
    void Update()
    {
        camObj.rotation = Quaternion.Slerp(camObj.rotation, target.rotation, 10f * Time.deltaTime);
        if (Input.GetMouseButtonDown(0))
        {
            prevPos = Input.mousePosition;
        }else if(Input.GetMouseButton(0))
        {
            
            float delX = Input.mousePosition.x - prevPos.x;
            // A 50-pixel drag turns the target 10 degrees.
            delX /= 5f;
            
            target.Rotate(0, delX, 0);
            prevPos = Input.mousePosition;
        }
        else
        {
            target.Rotate(0,speed*Time.deltaTime,0);
        }
    }
}
