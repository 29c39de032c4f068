/*
 * Scrolls a cloud along local x from startPoint toward endPoint and jumps it back to startPoint
 * near the end, looping without end.
 */
using UnityEngine;


public class MapCloudMove : MonoBehaviour
{
    private Vector3 orpos;
    public float speed = 1.0f;
    public float scale = 1.0f;
    public float z = 1.0f;
    public float startPoint = 1.0f;
    public float endPoint = 1.0f;

    private float moveDistance = 1.0f;

    Vector3 regenArea = Vector3.zero;
    // Use this for initialization
    void Start()
    {
        orpos = transform.localPosition;
        orpos.z = z;
        transform.localPosition = orpos;
        transform.localScale *= scale;

       // Each frame advances x by moveDistance × speed × deltaTime. With start 0, end 100 and
       // speed 1, the cloud moves 10 units per second.
       moveDistance = (endPoint - startPoint) / 10.0f;
       regenArea = orpos;
       regenArea.x = endPoint;
    }

    // Update is called once per frame
    void Update()
    {
        // Resets when within speed × 5 of endPoint, for example 5 units at speed 1.
        if(Vector3.Distance(orpos, regenArea) < (speed * 5.0f))
        {
            orpos.x = startPoint;
            transform.localPosition = orpos;
            return;
        }


        float fTargetX = orpos.x + moveDistance;
        orpos.x = Mathf.Lerp(orpos.x, fTargetX, Time.deltaTime * speed * 1.0f);
        transform.localPosition = orpos;       
    }
}
