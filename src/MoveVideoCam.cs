using UnityEngine;

public class MoveVideoCam : MonoBehaviour
{

    public Vector3 moveFrom;
    public Vector3 moveTo;
    public float speed = 0.2f;


    // Use this for initialization
    void Start()
    {
        moveTo = moveFrom = transform.position;

        // The target is 10 units above the starting position.
        moveTo.y = moveTo.y + 10.0f;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.Space))
        {
            // Lerping from the current position eases the camera in. With speed 0.2 at 60 fps, it
            // covers about 0.33% of the remaining gap per frame.
            transform.position = Vector3.Lerp(transform.position, moveTo, Time.deltaTime * speed);
        }
    }

}
