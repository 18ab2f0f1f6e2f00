/*
 * Pans the orthographic camera by mouse drag and zooms it with the scroll wheel, unless the export
 * menu is open or UI hover events have set mouseTouchingUI. The wheel moves a target size that the
 * real size follows smoothly each frame, and centerCamera animates the view back to the origin at
 * size 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    private Camera myCam;
    public float zoomSpeed;
    public float zoomSmoothSpeed;

    Vector2 dragStart;

    float zoomObj;
    float zoomVelocity;

    [SerializeField] private float maxZoom;
    [SerializeField] private GameObject zoomMessage;

    bool mouseTouchingUI = false;

    // Start is called before the first frame update
    void Start()
    {
        myCam = gameObject.GetComponent<Camera>();
        zoomObj = myCam.orthographicSize;

        zoomMessage.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 mousePosWorld = myCam.ScreenToWorldPoint(Input.mousePosition);
        if(!interfaceManager.IMInstance.exportMenuOpen && !mouseTouchingUI)
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(2)) // Commence le drag
            {
                dragStart = mousePosWorld;
            }
            else if (Input.GetMouseButton(0) || Input.GetMouseButton(2)) // Déplace le drag au curseur
            {
                // Moving the camera by this offset keeps the world point grabbed at dragStart
                // under the cursor.
                gameObject.transform.position -= (Vector3)(mousePosWorld - dragStart);
            }

            // Scaled by zoomObj so each wheel step changes the size by a fixed fraction: zoomSpeed
            // 1, axis 0.1 and size 4 give 3.6.
            zoomObj += Input.GetAxis("Mouse ScrollWheel") * zoomSpeed * -1 * zoomObj;
            // maxZoom is the smallest allowed size, the closest view; reaching it shows
            // zoomMessage.
            if (zoomObj <= maxZoom)
            {
                zoomObj = maxZoom;
                zoomMessage.SetActive(true);
            }
            else
            {
                zoomMessage.SetActive(false);
            }
        }
        // Runs outside the input check so a zoom already started still finishes while the UI
        // blocks input.
        myCam.orthographicSize = Mathf.SmoothDamp(myCam.orthographicSize, zoomObj, ref zoomVelocity, zoomSmoothSpeed);

    }

    public void MouseEnter() { mouseTouchingUI = true; }
    public void MouseExit() { mouseTouchingUI = false; }

    public void centerCamera() { StartCoroutine(centerCameraCoroutine()); }
    IEnumerator centerCameraCoroutine() // centre la caméra
    {
        LeanTween.move(gameObject, Vector2.zero, 1f).setEase(LeanTweenType.easeInOutCubic);
        float start = myCam.orthographicSize;
        for (float t = 0; t < 1; t += Time.deltaTime)
        {
            // zoomObj is set too, so the smoothing in Update does not pull the size back during
            // the animation.
            myCam.orthographicSize = zoomObj = LeanTween.easeInOutCubic(start, 2, t);
            yield return new WaitForEndOfFrame();
        }
        myCam.orthographicSize = 2;
    }
}
