/*
 * Turns mouse input on a map into camera panning, item interaction and car navigation. Each Update
 * first eases the camera target back toward the near bounds when no button is held. It then moves
 * the camera part of the way to that target and routes the button state to MouseDown, MouseHold or
 * MouseUp. A drag on the ground shifts the target against the pointer motion, clamped to the far
 * bounds, and a press on a MapItem passes down, hold and up to that item. With the car in
 * click-navigation mode, a short click sets the car's target and runs its pathfinding.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Dollhouse.Core;

public class MapNavigator : DHMonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recent instance.
    /// </summary>
    public static MapNavigator instance;

    public float speed;
    public MapCar car;
    [HideInInspector]
    public Camera cam;
    private Vector3 startPos;
    private Vector3 rayHit;   
    private MapItem currentItem;

    [Header ("Camera Speed and Boundaries (Near, Far)")]
    [SerializeField][Range(0f,0.1f)]
    private float camDragSpeed = 0.1f;
    [SerializeField][Range(0f, 1f)]
    private float camFollowSpeed = 0.85f;
    [SerializeField][Range(0f, 1f)]
    private float camReturnSpeed = 0.9f;
    /// <summary>
    /// Each bound holds two limits: x is the near limit the camera eases back to, and y is the far
    /// limit it is hard-clamped to.
    /// </summary>
    [SerializeField]
    private Vector2 minX, minZ;
    [SerializeField]
    private Vector2 maxX, maxZ;
    /// <summary>
    /// Where the camera is heading; Update moves the camera toward it every frame.
    /// </summary>
    private Vector3 camNewPos;

    private Vector3 lastClickPoint = Vector3.zero;
    private Vector3 mouseDownPosition;
    /// <summary>
    /// Set on press and cleared on release; it blocks repeated MouseDown handling and pauses the
    /// near-bound easing during a drag.
    /// </summary>
    private bool mouseDown;
    private bool anchorValid;
    private Transform lastTargetBuilding;

    private void Awake()
    {
        cam = Camera.main;
        camNewPos = cam.transform.position;
        startPos = new Vector3(car.transform.position.x, cam.transform.position.y, cam.transform.position.z);
        instance = this;
        lastClickPoint = new Vector3(-9999.0f, 0.0f,0.0f);
    }

    /// <summary>
    /// Function to check where screenPosition (0 - 1) collides in world position
    /// </summary>
    public RaycastHit GetHitFromPort (Vector3 position, bool groundOnly = false){
		
		// position is in viewport units (0 to 1) and is scaled here to pixels.
		Ray ray = cam.ScreenPointToRay(new Vector3(Screen.width * position.x, Screen.height * position.y , 0));
		RaycastHit hit;
        int layerMask = 1 << LayerMask.NameToLayer("L_FLOOR_CHARACTER");

        if (!groundOnly)
        {
            layerMask |= 1 << LayerMask.NameToLayer("L_INTERACTIVE");
        }

        // On a miss the returned hit keeps default values with a null collider, which callers
        // check.
        Physics.Raycast(ray, out hit, 99999.0f, layerMask);        

        return hit;
    }    

    void MouseDown()
    {
        if (mouseDown)
            return;

        mouseDownPosition = Input.mousePosition;
        mouseDown = true;

        RaycastHit hit = GetHitFromPort (cam.ScreenToViewportPoint(Input.mousePosition), true);
        // The ground point under the pointer becomes the drag anchor; anchorValid records whether
        // the ray hit ground at all.
        startPos = new Vector3(hit.point.x, 0f, hit.point.z);
        anchorValid = hit.collider != null;

        // Presses over UI still set the anchor but reach no item or car logic.
        if (EventSystem.current.IsPointerOverGameObject() || EventSystem.current.IsPointerOverGameObject(0))
            return;

        if (car.navigateByClick)
        {
            // In click-navigation mode the press only holds off camera following; the click itself
            // is handled on release.
            car.blockFollow = true;
            return;
        }

        //First, check if we've hit a MapItem object
        hit = GetHitFromPort(cam.ScreenToViewportPoint(Input.mousePosition), false);

        if (hit.collider != null)
        {
            currentItem = hit.collider.GetComponent<MapItem>();
            // The MapItem may sit on the hit collider or on its parent.
            if (currentItem == null && hit.collider.transform.parent != null)
                currentItem = hit.collider.transform.parent.GetComponent<MapItem>();

            if (currentItem != null)
            {
                RaycastHit groundHit = GetHitFromPort(cam.ScreenToViewportPoint(Input.mousePosition), true);
                currentItem.MouseDown(hit.point, groundHit.point);
            }
        }
    }


    void MouseHold()
    {
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        RaycastHit hit = GetHitFromPort(cam.ScreenToViewportPoint(Input.mousePosition), true);

        if (currentItem == null)
        {
            if (!mouseDown)
                return;

            if (anchorValid && hit.collider != null)
            {
                // Offset from anchor to pointer on the ground plane; subtracting it keeps the
                // grabbed world point under the pointer. E.g. an anchor at x 5 with the pointer
                // now over x 6 moves the target x by -1.
                Vector3 offset = new Vector3(hit.point.x - startPos.x, 0f, hit.point.z - startPos.z);
                camNewPos -= offset;

                SetFarCameraPos(camNewPos);
            }

            hit = GetHitFromPort(cam.ScreenToViewportPoint(Input.mousePosition), true);            
        }
        else
        {
            currentItem.MouseHold(GetHitFromPort(cam.ScreenToViewportPoint(Input.mousePosition), true).point);
        }

        // Becomes the anchor for the next frame's offset.
        startPos = new Vector3(hit.point.x, 0f, hit.point.z);
        anchorValid = hit.collider != null;
    }

    void GetPathFromMouseUp()
    {
        // The release counts as a click only if the pointer moved at most 100 pixels since the
        // press.
        if (Vector3.Distance(mouseDownPosition, Input.mousePosition) > 100f)
            return;

        if (car.navigateByClick)
        {
            car.blockFollow = false;
        }

        RaycastHit hit = new RaycastHit();
        Vector3 targetPos = cam.ScreenToViewportPoint(Input.mousePosition);
        Ray ray = cam.ScreenPointToRay(new Vector3(Screen.width * targetPos.x, Screen.height * targetPos.y, 0));

        if (Physics.Raycast(ray, out hit, 99999.0f, 1 << LayerMask.NameToLayer("L_FLOOR") | 1 << LayerMask.NameToLayer("L_FLOOR_CHARACTER")))
        {
            Vector3 pos;

            // L_FLOOR hits are buildings: a second click on the same one is ignored. Otherwise the
            // target goes back from its position by half the island height plus half the road
            // width.
            if (hit.transform.gameObject.layer == LayerMask.NameToLayer("L_FLOOR"))
            {
                if (lastTargetBuilding == hit.transform){
                    return;
                }              				

				lastClickPoint.y = -999f;
                lastTargetBuilding = hit.transform;
				pos = hit.transform.position + Vector3.back * (car.map.islandHeight * 0.5f + car.map.roadWidth * 0.5f);
            }
            else
            {
                print ("IN");
                lastClickPoint = hit.point;
                lastTargetBuilding = null;
                pos = lastClickPoint;
            }


			// The target height is fixed at 0.22; if pathfinding reports no new path, one more try
			// is made one unit back along z.
			car.target.position = new Vector3(pos.x, 0.22f, pos.z);
			car.map.pathfinding.FindPath();
			if (!car.map.pathfinding.grid.newPath)
			{
				car.target.position = new Vector3(pos.x, 0.22f, pos.z - 1);
				car.map.pathfinding.FindPath();
			}

			car.followPath = true;
        }
    }

    public void MouseUp()
    {
        // Ignores a release that had no matching press.
        if (!mouseDown)
            return;

        mouseDown = false;        

        if (car.navigateByClick)
        {
            GetPathFromMouseUp ();

            // Following resumes after the click only when the car allows the camera to return and
            // is following.
            if (car.navigateCamReturn && car.following)
            {
                car.blockFollow = false;
            }
        }
        else
        {
            if (currentItem != null)
            {
                RaycastHit hit = GetHitFromPort(cam.ScreenToViewportPoint(Input.mousePosition), true);
                currentItem.MouseUp(hit.point);
                currentItem = null;
            }
        }
    }

    /// <summary>
    /// Clamps the new camera position to the far boundaries and stores it in camNewPos, which the camera then lerps towards
    /// </summary>
    public void SetFarCameraPos (Vector3 newPos){

        // With an item held, the target moves only when the pointer is near a screen edge. The
        // pointer is mapped to -1..1; with camDragEdgePercent 0.5 on a 1000-pixel-wide screen, x
        // must be above 750 or below 250, unless y is likewise outside.
        if (currentItem)
        {
            Vector2 pos = new Vector2(Input.mousePosition.x / Screen.width * 2 - 1, Input.mousePosition.y / Screen.height * 2 - 1);
            if (Mathf.Abs(pos.x) < camDragEdgePercent && Mathf.Abs(pos.y) < camDragEdgePercent)
            {
                return;
            }
        }
        
        // Hard clamp to the far limits, the y of each bound.
        if (newPos.x < minX.y)
            newPos.x = minX.y;
        else if (newPos.x > maxX.y){
            newPos.x = maxX.y;
        }

        if (newPos.z < minZ.y)
            newPos.z = minZ.y;
        else if (newPos.z > maxZ.y){
            newPos.z = maxZ.y;
        }        
			
        camNewPos = newPos;
    }

    public void SetNearCameraPos()
    {
		// No easing while the button is held, so a drag can reach the far limits.
		if (mouseDown) {			
			return;
		}

		Vector3 tempPos = camNewPos;

		if (tempPos.x < minX.x){
			// Keeps camReturnSpeed of the overshoot each frame; e.g. near limit 0, target -10 and
			// speed 0.9 give -9, then -8.1.
			tempPos.x = Mathf.Lerp(minX.x, tempPos.x, camReturnSpeed);
		}
		else if (tempPos.x > maxX.x){
			tempPos.x = Mathf.Lerp(maxX.x, tempPos.x, camReturnSpeed);
		}

		if (tempPos.z < minZ.x){
				tempPos.z = Mathf.Lerp(minZ.x, tempPos.z, camReturnSpeed);
		}
		else if (tempPos.z > maxZ.x){
				tempPos.z = Mathf.Lerp(maxZ.x, tempPos.z, camReturnSpeed);
		}

		camNewPos = tempPos;		
    }

    private void Update()
    {
        if (car.following && car.navigateByClick)
        {
            car.follow = true;
        }

        SetNearCameraPos();

        // Moves a fixed fraction, camDragSpeed, of the remaining distance each frame, so the
        // motion slows as it nears the target.
        cam.transform.position = Vector3.Lerp(cam.transform.position, camNewPos, camDragSpeed);

        // The down check comes first, so the press frame runs MouseDown and not MouseHold.
        if (Input.GetMouseButtonDown(0))
        {
            MouseDown();
        }
        else if(Input.GetMouseButton(0))
        {
            MouseHold();
        }
        else if(Input.GetMouseButtonUp(0))
        {
            MouseUp ();
        }
        else
        {
            startPos = Input.mousePosition;
        }
    }

    [SerializeField]
    private Slider panStartDistance;
    [SerializeField]
    private Text panStartText;

    [SerializeField]
    [Range(0f, 1f)]
    private float camDragEdgePercent = 0.5f;

    /// <summary>
    /// Slider callback: copies the slider value into the edge threshold and shows it with two
    /// decimals.
    /// </summary>
    public void PanStartDistance()
    {
        camDragEdgePercent = panStartDistance.value;
        panStartText.text = panStartDistance.value.ToString("f2");
    }
}
