using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Renders the visible region as sprite textures; each refresh stacks a new sprite on top of the
/// older ones.
/// </summary>
public class generator : MonoBehaviour
{
    public static generator generatorInstance;
    public float qualityMultiplicator;          // Definition multiplier

    [HideInInspector]
    public Vector2Int textureSize;             // Texture definition

    [HideInInspector]
    private Rect borders;                       // Texture borders
    
    [Tooltip("Calculer avec julia ou avec mandelbrot?")]
    public bool isJulia;               // Calculus method select

    [Tooltip("Valeur de Z0")]
    public Vector2 startValue;          // Start value

    [Tooltip("Valeur de C")]
    public Vector2 constant;          // Values constant

    [Tooltip("Nb d'iteration max pour convergence")]
    public int nbIterations;              // Max iterations (number of colors)

    [Tooltip("Couleurs de la fractale")]
    public Gradient colorRange;            // Gradient

    [Tooltip("Distance max a la valeur initiale")]
    public float tolerance;                // Maximum distance from start

    [Tooltip("Texture acuellement affichée")]
    public Texture2D currentTex;
    private Camera mainCamera;
    private int sortIndex;
    private Stack<GameObject> textures;

    public Task currentTask;
    public CancellationTokenSource cancelSource;
    public float operationProgress;         // From 0 to 1

    public GameObject imagePrefab;
    public float refreshDistanceTolerance;  // Distance traveled (in camera height) before refreshing image
    public float refreshZoomTolerance;      // Zoom relative amount before refreshing image
    public float smallRefreshDistanceTolerance; // Timeout refresh
    public float smallRefreshZoomTolerance;     // Same
    public float refreshTimeout;                // Timeout before small distance tolerance
    public float longTimeout;                   // Timeout before refreshing without move

    private Vector2 lastAutoRefreshPos;         // Position at last screen update
    private float lastAutoRefreshZoom;          // Zoom at last screen update
    private float lastAutoRefreshTime;          // Time at last screen update
    private bool alreadyLongTimeout;            // For long timeout: did is already execute

    void Start() {
        generatorInstance = this;
        sortIndex = -1000;
        mainCamera = Camera.main;
        textures = new Stack<GameObject>();
    }

    void Update() {
        // Both deltas are relative to the current orthographic size, so the same pan counts more
        // when zoomed in. Example: moving 0.5 at size 2 gives 0.25.
        float distDelta = Vector2.Distance(lastAutoRefreshPos, transform.position) / mainCamera.orthographicSize;
        float zoomDelta = Mathf.Abs(mainCamera.orthographicSize - lastAutoRefreshZoom) / mainCamera.orthographicSize; 
        bool timedDelta = Time.time - lastAutoRefreshTime > refreshTimeout;

        // Large moves refresh at once; small moves refresh only after refreshTimeout has passed
        // since the last refresh.
        if(distDelta > refreshDistanceTolerance || zoomDelta > refreshZoomTolerance || (distDelta > smallRefreshDistanceTolerance && timedDelta) || (zoomDelta > smallRefreshZoomTolerance && timedDelta)){ // Refresh if need
            // No refresh happens while the export menu is open, and the last-refresh state stays
            // unchanged then.
            if (!interfaceManager.IMInstance.exportMenuOpen) {
                instantiateImageOnCamera(false);
                lastAutoRefreshPos = transform.position;
                lastAutoRefreshZoom = mainCamera.orthographicSize;
                lastAutoRefreshTime = Time.time;
                // Allows one extra refresh after longTimeout with no movement.
                alreadyLongTimeout = true;
            }
        }

        // Runs once per movement refresh, then alreadyLongTimeout disarms it until the next one.
        if(Time.time - lastAutoRefreshTime > longTimeout && alreadyLongTimeout && !interfaceManager.IMInstance.exportMenuOpen){ // For long timeout
            instantiateImageOnCamera(false);
            alreadyLongTimeout = false;
        }

        if(Input.GetKeyDown(KeyCode.Space)){ // Refresh if need
            instantiateImageOnCamera(false);
        }
    }

    public void instantiateImageOnCamera(bool fast = false) {
        // Only the token of the running task is cancelled; its result is dropped after the pixel
        // loop.
        if (currentTask != null && !currentTask.IsCompleted) { // Cancel last task
            cancelSource.Cancel();
        }

        // Gives the camera's world-space view. Example: 1920x1080 with size 5 gives about 17.78 by
        // 10.
        var screenSize = new Vector2((float) Screen.width / Screen.height * 2F * mainCamera.orthographicSize, mainCamera.orthographicSize * 2F);
        Vector2 centerPos = mainCamera.gameObject.transform.position;

        cancelSource = new CancellationTokenSource();

        currentTask = instantiateImageAsync(new Rect(centerPos - screenSize / 2, screenSize), fast, token: cancelSource.Token);
    }

    /// <summary>
    /// A zero customRes means screen resolution times qualityMultiplicator; fast mode uses a
    /// quarter of each side.
    /// </summary>
    public async Task instantiateImageAsync(Rect rect, bool fast, Vector2Int customRes = default(Vector2Int), CancellationToken token = default(CancellationToken)) {
        // Set texture size
        if (customRes == default(Vector2Int)) {
            textureSize.x = Mathf.RoundToInt(Screen.width * qualityMultiplicator * (fast ? 0.25F : 1));
            textureSize.y = Mathf.RoundToInt(Screen.height * qualityMultiplicator * (fast ? 0.25F : 1));
        } else {
            textureSize = customRes;
        }

        // Set border pos
        borders = rect;

        // Create texture
        currentTex = new Texture2D(textureSize.x, textureSize.y);
        Texture2D texture = currentTex;

        // Caclulate pixels
        Color[][] colors;
        if (fast) {
            // Fast mode computes on the calling thread, so the low-resolution preview is ready at
            // once.
            colors = GenerateFractal(token);
        } else {
            // The full render runs on a pool thread; GenerateFractal keeps its own size and
            // borders, so a newer render that sets them does not change this one.
            colors = await Task.Run(() => GenerateFractal(token));
        }

        // GenerateFractal returns null when cancelled, so this check must come before the colors
        // are used.
        if (!token.IsCancellationRequested) {
            // Apply colors
            for (int x = 0; x < textureSize.x; x++) {
                for (int y = 0; y < textureSize.y; y++) {
                    currentTex.SetPixel(x, y, colors[x][y]);
                }
            }

            currentTex.Apply();

            // Instantiate gameobject with correct size
            var obj = Instantiate(imagePrefab);
            // Sprites use 100 pixels per unit, so this scale makes the texture height equal rect's
            // height.
            obj.transform.localScale = rect.size.y * 100 / textureSize.y * Vector2.one;
            obj.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().size = (Vector2) textureSize / 100;
            obj.transform.position = rect.center;
            obj.GetComponent<SpriteRenderer>().sprite = Sprite.Create(currentTex, new Rect(0.0f, 0.0f, textureSize.x, textureSize.y), Vector2.one / 2);

            // Set textures above others
            obj.GetComponent<SpriteRenderer>().sortingOrder = sortIndex + 1;
            obj.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sortingOrder = sortIndex;
            sortIndex += 2;

            if(fast){
                // Fast previews expire after one second, with their sprite and texture, and are
                // not kept in the stack, so deleteAllTextures leaves them alone.
                Destroy(obj, 1);
                Destroy(obj.GetComponent<SpriteRenderer>().sprite, 1);
                Destroy(texture, 1);
            } else {
                textures.Push(obj);
            }
        } else if (texture != interfaceManager.IMInstance.toExport) {
            // A cancelled render's texture is shown nowhere, unless the export preview holds it.
            Destroy(texture);
        }
    }

    public void deleteAllTextures(){
        foreach(var obj in textures){
            // The sprite and its texture go too, but for the texture the export preview shows.
            Sprite sprite = obj.GetComponent<SpriteRenderer>().sprite;
            if (sprite.texture != interfaceManager.IMInstance.toExport) Destroy(sprite.texture);
            Destroy(sprite);
            Destroy(obj);
        }
        textures.Clear();
    }

    
    public Color[][] GenerateFractal(CancellationToken token) {
        Vector2Int size = textureSize;
        Rect area = borders;
        // Create colors array
        var colors = new Color[size.x][];
        for (int i = 0; i < colors.Length; i++) {
            colors[i] = new Color[size.y];
        }

        for (int x = 0; x < size.x; x++) {
            for (int y = 0; y < size.y; y++) {
                float value = isJulia ? CalcPixelJulia(x, y, size, area) : CalcPixelMandelbrot(x, y, size, area);

                colors[x][y] = colorRange.Evaluate(value / nbIterations);
            }
            // Progress advances per column and is set to 1 both on finishing and on abort.
            operationProgress = (float) x / size.x;

            if (token.IsCancellationRequested) { // Abort if need
                operationProgress = 1;
                return null;
            }
        }
        operationProgress = 1;
        return colors;
    }

    private int CalcPixelMandelbrot(float x, float y, Vector2Int size, Rect area) {
        // Divides by size minus 1 so the last pixel lands exactly on the max border; a size of 1
        // divides by zero.
        var startPoint = new Vector2(x / (size.x - 1) * area.width + area.min.x, y / (size.y - 1) * area.height + area.min.y); // Get the relative position in borders

        var value = startValue;

        for (int iteration = 0; iteration < nbIterations; iteration++) {
            value = new Vector2(value.x * value.x - value.y * value.y, 2 * value.x * value.y) + startPoint;

            // Escape uses Manhattan distance from startValue, not from the origin.
            if (System.Math.Abs(value.x - startValue.x) + System.Math.Abs(value.y - startValue.y) > tolerance) {
                return iteration;
            }
        }

        // Points that never escape get the last colour index, not nbIterations.
        return nbIterations - 1;
    }

    private int CalcPixelJulia(float x, float y, Vector2Int size, Rect area) {
        // Divides by the full size, unlike Mandelbrot, so the max border is never reached.
        var value = new Vector2(x / size.x * area.width + area.min.x, y / size.y * area.height + area.min.y); // Get the relative position in borders
        for (int i = 0; i < nbIterations; i++) { // Compute convergence
            value = new Vector2(value.x * value.x - value.y * value.y, 2 * value.x * value.y) + constant;
            var diff = value - startValue;
            // Julia uses Euclidean distance here, so the same tolerance gives a different escape
            // test than Mandelbrot.
            if (diff.magnitude > tolerance) {
                return i;
            }
        }
        return nbIterations - 1;
    }
}

public static class GeneratorUtility {
    /// <summary>
    /// Same mapping as CalcPixelJulia: dividing by the resolution makes pixel 0 the min corner.
    /// </summary>
    public static Vector2 PixelToReal(this Vector2 pixel, Vector2 resolution, Rect textureBorders) { // Convert pixel position to a position in borders
        return new Vector2(pixel.x / resolution.x * textureBorders.width + textureBorders.min.x, pixel.y / resolution.y * textureBorders.height + textureBorders.min.y);
    }
} 
