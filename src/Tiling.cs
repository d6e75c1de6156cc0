using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Clones itself sideways when the camera nears an edge with no neighbour there, so the background
/// tiles endlessly. Every clone also runs this script.
/// </summary>
public class Tiling : MonoBehaviour {

    public int offsetX = 2;     // the offset so that we don't get any weird errors

    public Camera cam;
    public Transform camTransform;
    public bool reverseScale;

    // these are used for checking if we need to instantiate stuff
    public bool hasARightBuddy = false;
    public bool hasALeftBuddy = false;

    private float spriteWidth;  // the width of our element

    // Start is called before the first frame update
    void Start()
    {
        SpriteRenderer sRenderer = GetComponent<SpriteRenderer>(); // find the sprite renderer
        spriteWidth = sRenderer.sprite.bounds.size.x;  // calculate the width of the element
    }

    // Update is called once per frame
    void Update()
    {
        if (hasALeftBuddy == false || hasARightBuddy == false)
        {
            // calculate the cameras extend (half the width) of what the camera can see in world coordinates
            float camHorizontalExtend = cam.orthographicSize * Screen.width / Screen.height;

            // calculate the x position where the camera can see the edge of the sprite 
            //(element)
            float rightEdgeOfCamera = transform.localPosition.x + (spriteWidth / 2) - camHorizontalExtend;
            float leftEdgeOfCamera = transform.localPosition.x - (spriteWidth / 2) + camHorizontalExtend;

            // checking if we can see the edge of the element and then calling MakeNewBuddy if we can
            if (camTransform.localPosition.x >= rightEdgeOfCamera - this.offsetX && hasARightBuddy == false)
            {
                hasARightBuddy = true;
                MakeNewBuddy(1);
            }
            else if (camTransform.localPosition.x <= leftEdgeOfCamera + this.offsetX && hasALeftBuddy == false)
            {
                hasALeftBuddy = true;
                MakeNewBuddy(-1);
            }
        }
    }

    // a function that creates a buddy on the side required
    void MakeNewBuddy(int rightOrleft)
    {
        // calculating the new position for our new buddy
        Vector3 newPosition = new Vector3(transform.localPosition.x + transform.localScale.x * spriteWidth * rightOrleft, transform.localPosition.y, transform.position.z);
        // instantiating our new body and storing him in a variable
        Transform newBuddy = Instantiate(transform, newPosition, transform.rotation);

        if(reverseScale == true)
        {
            newBuddy.gameObject.GetComponent<SpriteRenderer>().flipX = !newBuddy.gameObject.GetComponent<SpriteRenderer>().flipX;
        }
        // parenting our new body to our tiling element
        newBuddy.parent = transform.parent;

        // The clone is marked as touching its maker, so it only ever grows outward and no
        // duplicate is made back over the original.
        if(rightOrleft > 0)
        {
            // setting our new buddy on the right side
            newBuddy.GetComponent<Tiling>().hasALeftBuddy = true;
            newBuddy.GetComponent<Tiling>().hasARightBuddy = false;
        }
        else if(rightOrleft < 0)
        {
            // otherwise on the left side
            newBuddy.GetComponent<Tiling>().hasARightBuddy = true;
            newBuddy.GetComponent<Tiling>().hasALeftBuddy = false;
        }
    }
}
