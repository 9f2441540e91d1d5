/*
 * Moves a camera that either follows a static target at a fixed offset or pans freely with a
 * left-mouse drag, and zooms by changing field of view with the scroll wheel. Start sets a fixed
 * rotation and starts a coroutine. The coroutine waits for Floor's static board bounds, builds a
 * two-corner clamp box from them, then waits for a target and locks onto it. Each frame, input is
 * handled before clamping, so a drag past an edge is pulled back in the same frame.
 */
using System.Collections;
using UnityEngine;

public class Camera_Manager : MonoBehaviour
{
    /// <summary>
    /// Scaled by the per-pixel drag delta and Time.smoothDeltaTime.
    /// </summary>
    public float moveSpeed = 15f;
    public float zoomSpeed = 10f;
    public float minFOV = 20f;
    public float maxFOV = 60f;

    private Transform cameraTransform;
    private Camera CameraComponent;

    /// <summary>
    /// Static, so any code can assign the follow target; the camera polls it instead of being
    /// notified.
    /// </summary>
    public static Transform target;

    private Vector3 initialMousePosition;

    /// <summary>
    /// Added to the target's position while following, and its y is the height stored in both limit
    /// corners; Start overwrites any inspector value.
    /// </summary>
    public Vector3 offset_pos;
    public Vector3 offset_roa;

    /// <summary>
    /// [0] holds the minimum x and z, [1] the maximum; the clamp never reads y.
    /// </summary>
    private Vector3[] Limit_View_Position;

    /// <summary>
    /// True means mouse-drag control; false means the camera is re-snapped to the target every
    /// frame.
    /// </summary>
    private bool FreeView;

    private void Start()
    {
        // Following writes to this object's transform, but dragging and clamping use the main
        // camera's transform; these are the same object only when this component sits on the main
        // camera.
        this.cameraTransform = Camera.main.transform;
        this.CameraComponent = GetComponent<Camera>();
        this.Limit_View_Position = new Vector3[2];

        offset_pos = new Vector3(-13, 35, -30);
        offset_roa = new Vector3(35, 35, 0);

        if (target != null)
        {
            // 如果有玩家 則直接綁上
            print(target.name);
            transform.rotation = Quaternion.Euler(offset_roa);
            Return_Player_View();
            // The wait still sets the view limits from the board and binds the player again.
            StartCoroutine(WaitPlayerGen_And_Init());
        }
        else
        {
            // 等待玩家角色生成
            transform.rotation = Quaternion.Euler(offset_roa);
            cameraTransform.position = offset_pos;
            StartCoroutine(WaitPlayerGen_And_Init());
        }
        FreeView = true;
    }

    private void Update()
    {
        View_Control();
        View_Limit();
    }

    public void Return_Player_View()
    {
        // Starts a fresh wait, which re-derives the limits and snaps to the target once one
        // appears.
        if (target == null)
        {
            StartCoroutine(WaitPlayerGen_And_Init());
        }

        if (!FreeView)
        {
            transform.position = target.position + offset_pos;
        }
    }

    private void View_Control()
    {
        // While following, this branch runs every frame, keeping the camera on the target. Space
        // leaves free view only if a target exists.
        if (Input.GetKeyDown(KeyCode.Space) || !FreeView)
        {
            if (target != null)
            {
                FreeView = false;
                Return_Player_View();
            }
        }

        // A new press returns to free view. Resetting initialMousePosition after each move makes
        // the drag use per-frame deltas.
        if (Input.GetMouseButtonDown(0))
        {
            FreeView = true;
            initialMousePosition = Input.mousePosition;
        }
        else if (Input.GetMouseButton(0))
        {

            Vector3 mouseDelta = Input.mousePosition - initialMousePosition;
            // Screen x maps to world x and screen y to world z, negated so the scene follows the
            // cursor; a 10 px drag right gives (-10, 0, 0) times moveSpeed times the frame time.
            Vector3 movement = -(new Vector3(mouseDelta.x, 0, mouseDelta.y));
            cameraTransform.position += movement * moveSpeed * Time.smoothDeltaTime;
            initialMousePosition = Input.mousePosition;
        }

        float zoomInput = Input.GetAxis("Mouse ScrollWheel");
        // Positive scroll lowers the field of view to zoom in: 60 minus 0.1 times 10 gives 59,
        // then clamped to [minFOV, maxFOV].
        float targetFOV = CameraComponent.fieldOfView - zoomInput * zoomSpeed;
        targetFOV = Mathf.Clamp(targetFOV, minFOV, maxFOV);
        CameraComponent.fieldOfView = targetFOV;
    }

    private void View_Limit()
    {
        if (this.cameraTransform.position.x < this.Limit_View_Position[0].x)
        {
            this.cameraTransform.position = new Vector3(
                this.Limit_View_Position[0].x,
                this.cameraTransform.position.y,
                this.cameraTransform.position.z
            );
        }
        if (this.cameraTransform.position.z < this.Limit_View_Position[0].z)
        {
            this.cameraTransform.position = new Vector3(
                this.cameraTransform.position.x,
                this.cameraTransform.position.y,
                this.Limit_View_Position[0].z
            );
        }
        if (this.cameraTransform.position.x > this.Limit_View_Position[1].x)
        {
            this.cameraTransform.position = new Vector3(
                this.Limit_View_Position[1].x,
                this.cameraTransform.position.y,
                this.cameraTransform.position.z
            );
        }
        if (this.cameraTransform.position.z > this.Limit_View_Position[1].z)
        {
            this.cameraTransform.position = new Vector3(
                this.cameraTransform.position.x,
                this.cameraTransform.position.y,
                this.Limit_View_Position[1].z
            );
        }
    }

    IEnumerator WaitPlayerGen_And_Init()
    {
        // Nonzero Max_x and Max_z serve as the sign that the board has been measured.
        yield return new WaitUntil(() => Floor.Max_x != 0 && Floor.Max_z != 0);

        // With a board from (0, 0) to (50, 40) the corners become (-25, 35, -40) and (40, 35, 20).
        this.Limit_View_Position[0] = new Vector3(Floor.Min_x - 25, offset_pos.y, Floor.Min_z - 40);
        this.Limit_View_Position[1] = new Vector3(Floor.Max_x - 10, offset_pos.y, Floor.Max_z - 20);

        yield return new WaitUntil(() => target != null);
        this.FreeView = false;
        this.Return_Player_View();
    }
}
