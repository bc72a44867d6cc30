/*
 * Moves a car sprite over a generated road map and its pathfinding grid, driven by pointer events
 * from the MapItem base and by per-frame updates. Start snaps the car onto the nearest road
 * segment. MouseDown arms camera and path following, MouseHold moves the target marker, may
 * request a path and picks the sprite facing, and MouseUp flicks the rigidbody along the car's
 * current axis. Each Update steps the car toward the next path node, then reruns MouseHold through
 * TurnCar so facing and wheels follow. LateUpdate then moves the camera, and the UI handlers copy
 * toggle and slider values into the mode flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapCar : MapItem {

    /// <summary>
    /// Determines car direction.
    /// </summary>
    public enum CarDirection { Vertical, Horizontal };

    /// <summary>
    /// The car renderers.
    /// </summary>
    public SpriteRenderer backRenderer, backwardRenderer, forwardRenderer, frontRenderer;

    /// <summary>
    /// This holds the car direction in game world.
    /// </summary>
    public CarDirection carDirection = CarDirection.Horizontal;

    /// <summary>
    /// Supplies the road segments, intersection points and pathfinding grid that every movement
    /// method reads.
    /// </summary>
    public GenerateMap map;

    /// <summary>
    /// The car wheels
    /// </summary>
    public Transform[] wheels;

    private Vector3 cameraDelta;
    private GenerateMap.PathLine currentPath;
    private Vector3 deltaLerped;
    /// <summary>
    /// Set by MouseDown and cleared by MouseUp; LateUpdate moves the camera only while this is true
    /// and blockFollow is false.
    /// </summary>
    public bool follow;
    
    public float lerpSpeed = 1.0f;
    private Vector3 lastPos;
    private Rigidbody rigidbody;
    public Transform target;
    /// <summary>
    /// Gates FollowPath; while false, Update leaves the car where it is.
    /// </summary>
    public bool followPath;
    public bool getCamFocus;

    public bool navigateByClick;
    public bool navigateCamReturn;
    /// <summary>
    /// Suppresses camera following; NavigateByClick clears it, as does reaching the path end in
    /// click mode with camera return on.
    /// </summary>
    public bool blockFollow;
    private Vector3 lastCarPosition;
    /// <summary>
    /// The target distance.
    /// </summary>
    [SerializeField]
    private float targetCarDistance;
    /// <summary>
    /// The mouse position on map.
    /// </summary>
    [SerializeField]
    private Vector3 mousePosOnMap;
    /// <summary>
    /// The index of target.
    /// </summary>
    private int targetIndex;
    /// <summary>
    /// If car is moving flag.
    /// </summary>
    public bool following;

    /// <summary>
    /// The car start distance.
    /// </summary>
    [SerializeField]
    private float targetMinDistance = 2f;

    /// <summary>
    /// The speed of the car.
    /// </summary>
    public float carSpeed = 20f;

    /// <summary>
    /// The offset.
    /// </summary>
    private Vector3 offset = Vector3.zero;

    [SerializeField]
    private Toggle navigateWithClick;

    [SerializeField]
    private Toggle navigateReturnCam;

    [SerializeField]
    private Slider carStartDistance;

    [SerializeField]
    private Text carStartText;

    [SerializeField]
    private Toggle followTheCar;

    void Start() {
        rigidbody = GetComponent<Rigidbody>();
        Vector3 startPos = transform.position;

        // The ref argument is replaced by its projection onto the nearest segment, so the car's
        // own height is put back before moving it.
        currentPath = GetClosestPointFromAll(ref startPos);
        startPos.y = transform.position.y;
        transform.position = startPos;
        target.position = transform.position;
    }

    /// <summary>
    /// Projects the point onto every processed segment and keeps the nearest projection, writing it
    /// back through the ref. With no segments the point becomes Vector3.zero and null is returned;
    /// on equal distances the earlier segment wins.
    /// </summary>
    public GenerateMap.PathLine GetClosestPointFromAll(ref Vector3 point) {
        float min = Mathf.Infinity;
        Vector3 newPos = Vector3.zero;
        GenerateMap.PathLine newPath = null;

        for (int i = 0; i < map.processedLines.Count; i++) {
            Vector3 projected = GenerateMap.PathLine.ProjectPointOnLineSegment(map.processedLines[i].start.pos, map.processedLines[i].end.pos, point);
            float dis = Vector3.Distance(point, projected);
            if (dis < min) {
                newPos = projected;
                min = dis;
                newPath = map.processedLines[i];
            }
        }

        point = newPos;

        return newPath;
    }

    /// <summary>
    /// Near an intersection (within intersectionRadius / 200 on the XZ plane) both point and path
    /// stay unchanged. Otherwise a projection more than 0.1 from both ends snaps the point onto
    /// this path. Within 0.1 of the start or end, the lines joined at that end also become
    /// candidates and the nearest one wins.
    /// </summary>
    public GenerateMap.PathLine GetClosestPointFromEnds(ref Vector3 point, GenerateMap.PathLine path) {

        foreach (Vector3 p in map.intersectionPoints) {
            if (Vector2.Distance(new Vector2(point.x, point.z), new Vector2(p.x, p.z)) <= map.intersectionRadius / 200f) {
                return path;
            }
        }

        Vector3 cacheTransformPos0 = transform.position;
        cacheTransformPos0.y = path.start.pos.y;
        Vector3 projected0 = GenerateMap.PathLine.ProjectPointOnLineSegment(path.start.pos, path.end.pos, point);
        float d0 = Vector3.Distance(projected0, path.start.pos);

        List<GenerateMap.PathLine> pathsToCheck = new List<GenerateMap.PathLine> { path };

        // Example: a projection 0.05 from path.start checks path plus each startConnections
        // parentLine; the end test is reached only when the start test fails.
        if (d0 < 0.1f) {
            for (int i = 0; i < path.startConnections.Count; i++) {
                pathsToCheck.Add(path.startConnections[i].parentLine);
            }
        } else {
            float d1 = Vector3.Distance(projected0, path.end.pos);
            if (d1 < 0.1f) {
                for (int i = 0; i < path.endConnections.Count; i++) {
                    pathsToCheck.Add(path.endConnections[i].parentLine);
                }
            } else {
                point = projected0;
                return path;
            }
        }

        float min = Mathf.Infinity;
        Vector3 newPos = Vector3.zero;
        GenerateMap.PathLine newPath = null;

        for (int i = 0; i < pathsToCheck.Count; i++) {
            Vector3 projected = GenerateMap.PathLine.ProjectPointOnLineSegment(pathsToCheck[i].start.pos, pathsToCheck[i].end.pos, point);
            float dis = Vector3.Distance(point, projected);
            if (dis < min) {
                newPos = projected;
                min = dis;
                newPath = pathsToCheck[i];
            }
        }

        point = newPos;

        return newPath;
    }

    public override void MouseDown(Vector3 pos, Vector3 gPos) {
        // Stored so MouseUp can shift the release position by the same grab offset.
        offset = transform.position - gPos;
        lastPos = transform.position;
        deltaLerped = Vector3.zero;
        StopAllCoroutines();
        rigidbody.drag = 0;
        // Resetting to 0 lets MouseHold ramp it back up.
        lerpSpeed = 0;
        follow = true;
        followPath = true;
    }

    public override void MouseHold(Vector3 pos) {
        mousePosOnMap = pos;
        // Flattens the pointer and the gizmo marker to height 0.1 before the distance to the car
        // is measured.
        pos.y = mousePosOnMap.y = 0.1f;

        targetCarDistance = Vector3.Distance(pos, transform.position);

        Vector3 transformPos = transform.position;
        pos.y = transformPos.y;
        target.position = new Vector3(pos.x, 0.22f, pos.z);

        // Ramps by 2 per second and clamps at 1, so starting from 0 it reaches 1 after 0.5 s.
        if (lerpSpeed < 1) {
            lerpSpeed += Time.deltaTime * 2;
        }

        if (lerpSpeed > 1) {
            lerpSpeed = 1;
        }

        // Start pathfinding
        if (!navigateByClick) {
            // In drag mode a path is requested on every hold frame while the pointer is farther
            // than targetMinDistance (2 by default, set by the slider).
            if (targetCarDistance > targetMinDistance) {
                map.pathfinding.FindPath();
            }
        }

        // Previous minus current, so moving toward +x gives a negative delta; it is blended into
        // deltaLerped at a rate of 10 per second.
        Vector3 delta = lastPos - transform.position;
        lastPos = transform.position;

            deltaLerped = Vector3.Lerp(deltaLerped, delta, 10 * Time.deltaTime);

            // Forward
            if (carDirection == CarDirection.Horizontal) {
                // The ±0.01 thresholds keep the current sprite when the car is nearly still.
                if (deltaLerped.x > 0.01f) {
                    forwardRenderer.enabled = false;
                    backwardRenderer.enabled = true;
                }
            }
            // Backward
            if (carDirection == CarDirection.Horizontal) {
                if (deltaLerped.x < -0.01f) {
                    forwardRenderer.enabled = true;
                    backwardRenderer.enabled = false;
                }
            }

            foreach (Transform t in wheels) {
                // Wheels spin 120 degrees per unit of smoothed x movement on each call.
                t.Rotate(0, 0, deltaLerped.x * 120);
            }

            // Front
            if (carDirection == CarDirection.Vertical) {
                if (deltaLerped.z > 0.01f) {
                    frontRenderer.enabled = true;
                    backRenderer.enabled = false;
                }
            }
            // Back
            if (carDirection == CarDirection.Vertical) {
                if (deltaLerped.z < -0.01f) {
                    frontRenderer.enabled = false;
                    backRenderer.enabled = true;
                }
            }

            // Overwrites the smoothed value with the raw displacement since the previous call,
            // which also becomes the starting point of the next call's blend.
            deltaLerped.x = lastCarPosition.x - transform.position.x;
            deltaLerped.z = lastCarPosition.z - transform.position.z;

            // The dominant axis picks the sprite pair: moving 0.3 in z and 0.1 in x gives
            // Vertical; equal amounts give Horizontal.
            if (Mathf.Abs(deltaLerped.z) > Mathf.Abs(deltaLerped.x)) {
                carDirection = CarDirection.Vertical;
                backRenderer.gameObject.SetActive(true);
                frontRenderer.gameObject.SetActive(true);
                backwardRenderer.gameObject.SetActive(false);
                forwardRenderer.gameObject.SetActive(false);
            } else {
                carDirection = CarDirection.Horizontal;
                backRenderer.gameObject.SetActive(false);
                frontRenderer.gameObject.SetActive(false);
                backwardRenderer.gameObject.SetActive(true);
                forwardRenderer.gameObject.SetActive(true);
            }

            lastCarPosition = transform.position;
    }

    public override void MouseUp(Vector3 pos) {
        // High drag makes the release flick die out quickly.
        rigidbody.drag = 10;
        follow = false;

        pos += offset;

        Vector3 dif = pos - transform.position;
        float mag = dif.magnitude;
        // Speed uses the full distance, mag × 6 clamped to 4 (0.5 gives 3, 1 or more gives 4), but
        // direction keeps only the current axis; if that axis component is zero, normalized yields
        // zero and the car does not move.
        if (dif.magnitude > 0) {
            if (carDirection == CarDirection.Horizontal) {
                dif.z = 0;
            } else {
                dif.x = 0;
            }

            rigidbody.velocity = dif.normalized * Mathf.Clamp((mag * 6), 0, 4);
        }

        // In drag mode with the camera focused on the car, releasing stops path following.
        if (!navigateByClick && getCamFocus) {
            followPath = false;
        }
    }

    private void LateUpdate() {
        if (follow && !blockFollow) {
            // Eases the camera offset toward 16 units behind on z at a rate of deltaTime; running
            // in LateUpdate places the camera after Update has moved the car.
            cameraDelta = Vector3.Lerp(cameraDelta, -Vector3.forward * 16f, Time.deltaTime);
            // The camera centres on the car in click mode or with car focus, otherwise on the
            // pathfinding target, and keeps its current height.
            Vector3 newPos = (getCamFocus || navigateByClick ? transform.position : map.pathfinding.grid.target) + cameraDelta;
            newPos.y = MapNavigator.instance.cam.transform.position.y;
            MapNavigator.instance.SetFarCameraPos(newPos);
        }
    }

    [SerializeField]
    private void Update() {
        FollowPath();
    }

    private void FollowPath() {
        // Reset every frame, so it is true only on frames where the car actually steps.
        following = false;

        if (!followPath) {
            return;
        }

        if (map.pathfinding.grid.newPath) {
            // A freshly found path is consumed once and walked from element 1, skipping element 0.
            targetIndex = 1;
            map.pathfinding.grid.newPath = false;
        }

        if (map && map.pathfinding && map.pathfinding.grid.path != null) {
            if (targetIndex >= map.pathfinding.grid.path.Count) {
                // Past the last node the marker is parked at a fixed far point; in click mode
                // following stops and the camera is released if return is enabled.
                target.position = new Vector3(10000, 0, 0);
                if (navigateByClick) {
                    if (navigateCamReturn) {
                        blockFollow = false;
                    }

                    followPath = false;
                }
                return;
            }
            vMapNode node = GetValidNode(map.pathfinding.grid.path[targetIndex]);
            // Advances at most carSpeed × deltaTime, e.g. 20 × 0.016 = 0.32 units per frame,
            // keeping the car's height.
            Vector3 currentWaypoint = Vector3.MoveTowards(transform.position, node.worldPosition, carSpeed * Time.deltaTime);
            following = true;
            lastPos = transform.position;
            Vector3 oldPos = transform.position;
            currentWaypoint.y = oldPos.y;
            transform.position = currentWaypoint;
            // Reruns the hold logic at the target position, so facing, wheels and possibly a new
            // path request are updated after each step.
            TurnCar();

            Vector3 removeVertical = node.worldPosition;
            removeVertical.y = transform.position.y;
            float dis = Vector3.Distance(transform.position, removeVertical);
            // Arrival within 0.3 on the XZ plane moves to the next node; the index can reach
            // Count, which the check above treats as finished.
            if (dis < 0.3f) {
                if (targetIndex < map.pathfinding.grid.path.Count) {
                    targetIndex++;
                }
            }
        }
    }

    /// <summary>
    /// Prefers the node itself when walkable with zero penalty. Otherwise, for a walkable node, it
    /// tries grid neighbours in the order x+1, x-1, y+1, y+2 and takes the first walkable
    /// zero-penalty one. If none qualifies, or the node is not walkable, the original node is
    /// returned.
    /// </summary>
    private vMapNode GetValidNode(vMapNode node) {
        if (node.walkable && node.penalty == 0) {
            return node;
        } else {
            vMapNode newNode = null;
            if (node.walkable) {
                newNode = map.pathfinding.grid.GetNode(node.gridX + 1, node.gridY);
                if (newNode != null && newNode.walkable && newNode.penalty == 0) {
                    return newNode;
                }

                newNode = map.pathfinding.grid.GetNode(node.gridX - 1, node.gridY);
                if (newNode != null && newNode.walkable && newNode.penalty == 0) {
                    return newNode;
                }

                newNode = map.pathfinding.grid.GetNode(node.gridX, node.gridY + 1);
                if (newNode != null && newNode.walkable && newNode.penalty == 0) {
                    return newNode;
                }

                newNode = map.pathfinding.grid.GetNode(node.gridX, node.gridY + 2);
                if (newNode != null && newNode.walkable && newNode.penalty == 0) {
                    return newNode;
                }
            }
            return node;
        }
    }

    /// <summary>
    /// Chooses a sprite from the normalized old-minus-new direction, testing z before x with a 0.5
    /// threshold: (0.6, 0, 0.8) shows the front sprite.
    /// </summary>
    private void TurnCar(Vector3 oldPos, Vector3 newPos) {
        Vector3 relativePos = (oldPos - newPos).normalized;
        if (relativePos.z > 0.5f) {
            frontRenderer.enabled = true;
            backRenderer.enabled = false;
        } else if (relativePos.z < -0.5f) {
            frontRenderer.enabled = false;
            backRenderer.enabled = true;
        } else if (relativePos.x > 0.5f) {
            forwardRenderer.enabled = false;
            backwardRenderer.enabled = true;
        } else if (relativePos.x < -0.5f) {
            forwardRenderer.enabled = true;
            backwardRenderer.enabled = false;
        }
    }

    private void TurnCar() {
        // Passes the target marker position into MouseHold.
        MouseHold(target.position);
    }

    #region GUI

    public void OnGUI() {
    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.green;
        // Scene-view marker at the last hold position.
        Gizmos.DrawCube(mousePosOnMap, Vector3.one * 0.2f);
    }

    /// <summary>
    /// Toggles the navigate by click option.
    /// </summary>
    public void NavigateByClick() {
        navigateByClick = navigateWithClick.isOn;

        // Click mode shows the camera-return toggle's parent and hides the follow-car toggle's
        // parent; drag mode does the reverse.
        followTheCar.transform.parent.gameObject.SetActive(!navigateByClick);
        navigateReturnCam.transform.parent.gameObject.SetActive(navigateByClick);

        blockFollow = false;
    }

    /// <summary>
    /// Returns the camera to the car on finishing navigation.
    /// </summary>
    public void NavigateReturn() {
        navigateCamReturn = navigateReturnCam.isOn;
    }

    /// <summary>
    /// Sets the target distance.
    /// </summary>
    public void CarStartDistance() {
        targetMinDistance = carStartDistance.value;
        // Shows the value with two decimals, e.g. 2.5 as "2.50".
        carStartText.text = carStartDistance.value.ToString("f2");
    }

    /// <summary>
    /// Gets the car or navigation target camera focus.
    /// </summary>
    public void FollowTheCar() {
        getCamFocus = followTheCar.isOn;
    }

    #endregion
}
