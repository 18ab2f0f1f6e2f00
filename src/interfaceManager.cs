/*
 * Drives the fractal viewer's on-screen controls and passes their values to the generator
 * component on the same GameObject. ApplyValues reads the parameter fields into the generator, and
 * ShowValues writes them back. Each change ends in generator.instantiateImageOnCamera, with
 * deleteAllTextures first when a full render is wanted. The export tab renders an image at a
 * chosen resolution, browses folders with back and forward history, and encodes the texture to a
 * file. The color tab turns GradientKey objects into the generator's colorRange and a preview
 * strip, and the info tab overlays axes and the cursor's complex coordinate.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class interfaceManager : MonoBehaviour
{
    /// <summary>
    /// Found with GetComponent in Start, so it is null until Start runs, and every handler below
    /// depends on it.
    /// </summary>
    generator           generator;

    [HideInInspector]
    public Camera       mainCam;

    /// <summary>
    /// Set in Awake, which Unity runs before any Start, so other scripts can reach this manager
    /// through it from their own Start onwards.
    /// </summary>
    public static interfaceManager IMInstance;

    /// <summary>
    /// Labels for the vector field; ShowValues picks one from generator.isJulia.
    /// </summary>
    const string        mandelbrotText = "Valeur du 1<sup>er</sup> élément de la suite (Z<sub>0</sub>):";
    const string        juliaText = "Valeur de la constante C:";

    const string        qualityLabelStart = "Résolution : <color=#aaaaaa>";

    /// <summary>
    /// Field names handed to each AddSubButton, named after the generator members startValue and
    /// constant.
    /// </summary>
    const string        mandelbrotVectorField = "startValue";
    const string        juliaVectorField = "constant";

    /// <summary>
    /// Flipped only by toggleExportMenu, as soon as the tween starts rather than when it ends.
    /// </summary>
    [HideInInspector]
    public bool         exportMenuOpen = false;
    /// <summary>
    /// Set from generator.currentTex by generateExport and encoded by WriteExportFile.
    /// </summary>
    [HideInInspector]
    public Texture2D    toExport;

    [SerializeField]
    TMP_InputField      vectorXFiefd;
    [SerializeField]
    TMP_InputField      vectorYFiefd;
    [SerializeField]
    TMP_InputField      nbIterFiefd;
    [SerializeField]
    TMP_InputField      toleranceFiefd;
    [SerializeField]
    TMP_InputField      tolerancePowerFiefd;
    [SerializeField]
    Slider              qualitySlider;
    [SerializeField]
    TextMeshProUGUI     qualityLabel;
    [SerializeField]
    TextMeshProUGUI     vectorLabel;

    [SerializeField]
    RectTransform       typeSelector;

    [SerializeField]
    TMP_InputField      exportResX;
    [SerializeField]
    TMP_InputField      exportResY;
    [SerializeField]
    TMP_Dropdown        exportResPreset;
    [SerializeField]
    Image               exportPreview;
    [SerializeField]
    GameObject          exportMenu;

    [SerializeField]
    float               exportTweenDuration;
    public LeanTweenType        defaultTween;

    [SerializeField]
    GameObject          fileDisplayPrefab;
    [SerializeField]
    Transform           fileDisplayParent;
    [SerializeField]
    TMP_InputField      filePathInput;
    [SerializeField]
    TMP_InputField      fileNameInput;
    [SerializeField]
    GameObject          noFilePrefab;
    [SerializeField]
    GameObject          noAccessPrefab;
    [SerializeField]
    TMP_Dropdown        fileType;
    /// <summary>
    /// Visited folders. Entry 0 is the empty path, which DisplayPath shows as the drive list, and
    /// historyIndex points at the entry on screen.
    /// </summary>
    public List<string> pathHistory = new List<string>() { "" };
    public int          historyIndex = 0;
    public string       currentPath = "";

    [SerializeField]
    GameObject          exportErrorPrefab;
    [SerializeField]
    Transform           exportErrorParent;

    [SerializeField]
    Image               lockRatioIcon;
    [SerializeField]
    Sprite              lockRatioSriteOn;
    [SerializeField]
    Sprite              lockRatioSriteOff;
    [SerializeField]
    GameObject          loaderPrefab;

    /// <summary>
    /// Every object DisplayPath has put in the file list, plus export error messages; the next
    /// DisplayPath destroys them all.
    /// </summary>
    readonly List<GameObject>   instantiatedFiles = new List<GameObject>();

    /// <summary>
    /// Keys of the color gradient, which UpdateGradient turns into generator.colorRange.
    /// </summary>
    public List<GradientKey>    gradientKeys;
    [SerializeField]
    GameObject                  gradientKeyPrefab;
    public Transform            gradientKeyParent;
    [SerializeField]
    Image                       gradientPreview;
    /// <summary>
    /// Kept so UpdateGradient can destroy the previous preview sprite and its texture.
    /// </summary>
    Sprite                      gradientPreviewSprite;

    [SerializeField]
    GameObject                  colorMenu;
    [SerializeField]
    List<Slider>                colorSliders;
    [SerializeField]
    List<TMP_InputField>        colorInputs;
    [SerializeField]
    List<Image>                 applyColor;
    [SerializeField]
    List<Image>                 applySaturation;
    [SerializeField]
    List<Image>                 applyBrightess;
    [SerializeField]
    List<Image>                 preventSaturation;
    /// <summary>
    /// Key edited by the color menu; null when none is selected.
    /// </summary>
    public GradientKey          currentGradientKey;

    [SerializeField]
    CanvasGroup                 coordCanvas;
    [HideInInspector]
    public bool                 showCoordinates = false;
    [SerializeField]
    RectTransform               coordBarX;
    [SerializeField]
    RectTransform               coordBarY;
    [SerializeField]
    RectTransform               coordPointer;
    [SerializeField]
    TextMeshProUGUI             coordPointerText;
 
    [SerializeField]
    AddSubButton[]      changeFieldButtons;

    [SerializeField]
    float               typeSelectAnimationSpeed;

    /// <summary>
    /// True while the pointer is over the color menu, set by the hover handlers below. Update
    /// closes the menu on a left click only when this is false.
    /// </summary>
    bool                colorMenuHover = false;

    [HideInInspector]
    public bool         lockRatioEnabled     = false;
    /// <summary>
    /// Width divided by height of the export resolution, used by the ratio lock.
    /// </summary>
    float               oldRatio             = 1f;

    private void Awake()
    {
        IMInstance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        generator = gameObject.GetComponent<generator>();
        mainCam = Camera.main;

        // The buttons start on the Mandelbrot field name, and SwichType changes them when the type
        // flips.
        foreach (AddSubButton button in changeFieldButtons)
        {
            button.fieldName = mandelbrotVectorField;
        }
        exportMenu.SetActive(false);
        // Subtracting (-300, 0, 0) shifts the hidden menu 300 units to the right in world
        // position.
        exportMenu.transform.position -= new Vector3(-300, 0, 0);

        ToggleColorEditor(false);

        // Three default keys are created, then set to black at time 0, a blue at 0.5 and a red at
        // 1.
        for (int i = 0; i < 3; i++)
        {
            NewGradientKey();
        }
        gradientKeys[0].time = 0;
        gradientKeys[0].color = new Color(0, 0, 0);
        gradientKeys[0].alpha = 1;
        gradientKeys[0].MoveOnTime();

        gradientKeys[1].time = 0.5f;
        gradientKeys[1].color = new Color(0.0f, 0.1833031f, 1);
        gradientKeys[1].alpha = 1;
        gradientKeys[1].MoveOnTime();

        gradientKeys[2].time = 1;
        gradientKeys[2].color = new Color(1, 0.0290751f, 0);
        gradientKeys[2].alpha = 1;
        gradientKeys[2].MoveOnTime();

        ToggleColorEditor(false);

        // With the keys in place, the fields, the drive list and the gradient are filled in.
        // UpdateGradient(false) also clears textures and starts a full render.
        ShowValues();
        DisplayPath("");
        UpdateGradient(false);

        ToggleCoordinates(false);
    }
    private void Update()
    {
        // The coordinate overlay follows the mouse every frame, but only while it is switched on.
        if (showCoordinates)
        {
            UpdateCoordinates();
        }
        // A left click anywhere outside the color menu closes it.
        if (Input.GetMouseButtonDown(0) && !colorMenuHover)
        {
            ToggleColorEditor(false);
        }
    }
    /// <summary>
    /// Copies the generator's values into the text fields. The vector comes from constant for Julia
    /// and from startValue otherwise.
    /// </summary>
    public void ShowValues()
    {
        vectorLabel.text = generator.isJulia ? juliaText : mandelbrotText;
        if (generator.isJulia)
        {
            vectorXFiefd.text = generator.constant.x.ToString();
            vectorYFiefd.text = generator.constant.y.ToString();
        }
        else
        {
            vectorXFiefd.text = generator.startValue.x.ToString();
            vectorYFiefd.text = generator.startValue.y.ToString();
        }
        // A tolerance above 99 is split into a mantissa and a power of ten. pow starts at 1 and
        // gains one for each power of ten from 10 upward that is below the value. For 500, both 10
        // and 100 are below it, so pow is 3 and the mantissa is 500 × 10^-3 = 0.5. At 50 the else
        // branch shows 50 with power 0. The float.MaxValue / 10 bound stops i before it overflows
        // to infinity.
        if (generator.tolerance > 99f)
        {
            int pow = 1;
            for (float i = 10f; i <= float.MaxValue / 10 && generator.tolerance > i; i *= 10)
            {
                pow++;
            }
            tolerancePowerFiefd.text = pow.ToString();
            toleranceFiefd.text = (generator.tolerance * Mathf.Pow(10, -pow)).ToString();
        }
        else
        {
            tolerancePowerFiefd.text = "0";
            toleranceFiefd.text = generator.tolerance.ToString();
        }
        nbIterFiefd.text = generator.nbIterations.ToString();
        // The label shows the screen size scaled by qualityMultiplicator, so 1920×1080 at 0.5
        // reads 960 x 540px.
        qualityLabel.text = $"{qualityLabelStart} {Mathf.Round(Screen.width * generator.qualityMultiplicator)} x {Mathf.Round(Screen.height * generator.qualityMultiplicator)}px";
        qualitySlider.value = generator.qualityMultiplicator;
    }
    /// <summary>
    /// Reads every field back into the generator and re-renders. float.Parse and int.Parse throw on
    /// text that is not a number.
    /// </summary>
    public void ApplyValues(bool fast)
    {
        if (generator.isJulia)
        {
            generator.constant = new Vector2(float.Parse(vectorXFiefd.text), float.Parse(vectorYFiefd.text));
        }
        else
        {
            generator.startValue = new Vector2(float.Parse(vectorXFiefd.text), float.Parse(vectorYFiefd.text));
        }
        // The mantissa is parsed as a float, so a fractional mantissa such as the 0.5 written by
        // ShowValues reads back. Non-numeric field text throws here.
        generator.tolerance = float.Parse(toleranceFiefd.text) * Mathf.Pow(10, int.Parse(tolerancePowerFiefd.text));
        generator.nbIterations = int.Parse(nbIterFiefd.text);
        generator.qualityMultiplicator = qualitySlider.value;
        qualityLabel.text = $"{qualityLabelStart} {Mathf.RoundToInt(Screen.width * generator.qualityMultiplicator)} x {Mathf.RoundToInt(Screen.height * generator.qualityMultiplicator)}px";

        

        // A fast pass asks for a quick render and then rewrites the fields, which puts the
        // tolerance back into mantissa and power form. Otherwise all textures are deleted before a
        // full render.
        if (fast)
        {
    
            generator.instantiateImageOnCamera(true);
            ShowValues();
        }
        else
        {
 
            generator.deleteAllTextures();
            generator.instantiateImageOnCamera(false);

        }
    }
    /// <summary>
    /// Flips between Julia and Mandelbrot. The buttons are pointed at the matching field name, the
    /// fields show the new type's vector, old textures are dropped, the selector slides across and
    /// a full render starts.
    /// </summary>
    public void SwichType()
    {
        generator.isJulia = !generator.isJulia;
        foreach (AddSubButton button in changeFieldButtons)
        {
            button.fieldName = generator.isJulia ? juliaVectorField : mandelbrotVectorField;
        }
        ShowValues();
        generator.deleteAllTextures();

        StartCoroutine(typeSelectAnimation(generator.isJulia));

        generator.instantiateImageOnCamera(false);
    }
    /// <summary>
    /// Slides the selector's anchors between the left half (0 to 0.5) and the right half (0.5 to 1)
    /// with SmoothStep easing. animTime grows by deltaTime × typeSelectAnimationSpeed, so the slide
    /// lasts about 1 / speed seconds.
    /// </summary>
    IEnumerator typeSelectAnimation(bool isJulia)
    {
        float animTime = 0;

        while (animTime < 1)
        {
            if (isJulia)
            {
                typeSelector.anchorMin = new Vector2(Mathf.SmoothStep(0, 0.5f, animTime), 0);
                typeSelector.anchorMax = new Vector2(Mathf.SmoothStep(0.5f, 1, animTime), 1);
            }
            else
            {
                typeSelector.anchorMin = new Vector2(Mathf.SmoothStep(0.5f, 0, animTime), 0);
                typeSelector.anchorMax = new Vector2(Mathf.SmoothStep(1, 0.5f, animTime), 1);
            }

            yield return new WaitForEndOfFrame();
            animTime += Time.deltaTime * typeSelectAnimationSpeed;
        }
        // The last pass of the loop sets the anchors with animTime still below 1, so they are
        // snapped to their exact end values here.
        if (isJulia)
        {
            typeSelector.anchorMin = new Vector2(0.5f, 0);
            typeSelector.anchorMax = new Vector2(1, 1);
        }
        else
        {
            typeSelector.anchorMin = new Vector2(0, 0);
            typeSelector.anchorMax = new Vector2(0.5f, 1);
        }
    }
    /**
     * EXPORT TAB
     * */

    public void toggleExportMenu()
    {
        exportMenuOpen = !exportMenuOpen;
        CanvasGroup canvas = exportMenu.GetComponent<CanvasGroup>();
        // Any render still running is cancelled, whether the menu opens or closes.
        if (generator.currentTask != null && !generator.currentTask.IsCompleted)
        {
            generator.cancelSource.Cancel();
        }

        if (exportMenuOpen)
        {
            exportMenu.SetActive(true);
            canvas.alpha = 0;
            LeanTween.alphaCanvas(canvas, 1, exportTweenDuration);
            // (Screen.width - 300) / 2 is integer division, so a 1920-wide screen gives 810.
            LeanTween.moveX(exportMenu, (Screen.width - 300) / 2, exportTweenDuration).setEase(defaultTween);
            generateExport();
        }
        else
        {
            LeanTween.alphaCanvas(canvas, 0, exportTweenDuration);
            // The menu is deactivated only after the fade and slide finish, so the closing
            // animation stays visible.
            LeanTween.moveX(exportMenu, 0, exportTweenDuration).setEase(defaultTween).setOnComplete(() => { exportMenu.SetActive(false); });
        }
    }
    /// <summary>
    /// generate image to export within export resolution
    /// </summary>
    public void generateExport()
    {
        // Each call parents a new loaderPrefab instance to the preview.
        Instantiate(loaderPrefab, exportPreview.transform);
        Vector2Int exportRes = new Vector2Int(int.Parse(exportResX.text), int.Parse(exportResY.text));

        // The area keeps the camera's vertical extent (2 × orthographicSize) and sets its width by
        // the export aspect, centred on the camera. At 1920×1080 with size 5 this gives about
        // 17.78 × 10 world units.
        Vector2 areaSize = new Vector2((float)exportRes.x / exportRes.y * 2 * mainCam.orthographicSize, mainCam.orthographicSize * 2);
        Rect  exportArea = new Rect((Vector2)mainCam.gameObject.transform.position - areaSize / 2, areaSize);
        
        if (generator.currentTask != null && !generator.currentTask.IsCompleted)
        {
            generator.cancelSource.Cancel();
        }
        // A fresh token source is required, because a cancelled source cannot be reused; its
        // token lets the next render cancel this one.
        generator.cancelSource = new CancellationTokenSource();
        generator.currentTask = generator.instantiateImageAsync(exportArea, false, exportRes, generator.cancelSource.Token);
        
        toExport = generator.currentTex;

        // The preview sprite covers exportRes pixels from the origin of the texture.
        exportPreview.sprite = Sprite.Create(toExport, new Rect(Vector2.zero, exportRes), Vector2.zero);
    }

    /// <summary>
    /// Change export resolution
    /// </summary>
    /// <param name="isX">are we changing width or height?</param>
    public void SetExportResolution(bool isX)
    {
        if (lockRatioEnabled)
        {
            if (isX)
            {
                exportResY.text = Mathf.RoundToInt(int.Parse(exportResX.text) / oldRatio).ToString();
            }
            else
            {
                exportResX.text = Mathf.RoundToInt(int.Parse(exportResY.text) * oldRatio).ToString();
            }
        }
        oldRatio = float.Parse(exportResX.text) / float.Parse(exportResY.text);

        exportResPreset.value = 5;
        generateExport();
    }
    /// <summary>
    /// Presets 0 to 4 fill the fields with 1920×1080, 1280×720, 3840×2160, 1000×1000 or the screen
    /// size. Any other index keeps the typed values. The ratio and the preview are refreshed in
    /// every case.
    /// </summary>
    public void SetResolutionPreset(int i)
    {
        switch (i)
        {
            case 0:
                exportResX.text = "1920";
                exportResY.text = "1080";
                break;
            case 1:
                exportResX.text = "1280";
                exportResY.text = "720";
                break;
            case 2:
                exportResX.text = "3840";
                exportResY.text = "2160";
                break;
            case 3:
                exportResX.text = exportResY.text = "1000";
                break;
            case 4:
                exportResX.text = Screen.width.ToString();
                exportResY.text = Screen.height.ToString();
                break;
            default:
                break;
        }

        oldRatio = float.Parse(exportResX.text) / float.Parse(exportResY.text);

        generateExport();
    }
    /// <summary>
    /// Displays the path, adding it to history
    /// </summary>
    /// <param name="path">the path to display</param>
    public void DisplayPath(string path)
    {
        DisplayPath(path, true);
    }
    /// <summary>
    /// Displays the directory at Specifed path
    /// </summary>
    /// <param name="path">the path to display</param>
    /// <param name="addToHistory">should we add the path to hostory,
    /// (EX. pressing previous button shouldn't try to revert to the same path)</param>
    public void DisplayPath(string path, bool addToHistory)
    {
        if (path == "" || Directory.Exists(path))
        {
            filePathInput.text = path;
            // Adding an entry drops the forward history. With history ["", "C:\"] after going back
            // to index 0, showing D:\ gives ["", "D:\"] at index 1. currentPath carries a trailing
            // backslash, so a path given without one counts as new.
            if (addToHistory && path != currentPath)
            {
                historyIndex++;
                pathHistory.RemoveRange(historyIndex, (pathHistory.Count - historyIndex));
                pathHistory.Add(path);
            }
            //blank out old content
            foreach (GameObject file in instantiatedFiles)
            {
                Destroy(file);
            }
            instantiatedFiles.Clear();

            currentPath = path;
            if (path != "")
            {
                try
                {
                    // The trailing backslash lets Substring(currentPath.Length) below cut the
                    // folder prefix from each full path that GetFiles and GetDirectories return,
                    // leaving only the entry's name.
                    if (currentPath[currentPath.Length - 1] != '\\')
                    {
                        currentPath += '\\';
                    }
                    string[] files = System.IO.Directory.GetFiles(currentPath);
                    string[] directories = System.IO.Directory.GetDirectories(currentPath);

                    // Folders are listed before files, and an empty folder gets the noFilePrefab
                    // entry instead.
                    if (files.Length != 0 || directories.Length != 0)
                    {
                        foreach (string directory in directories)
                        {
                            filePrefabScript script = Instantiate(fileDisplayPrefab, fileDisplayParent).GetComponent<filePrefabScript>();
                            script.fileName = directory.Substring(currentPath.Length);
                            script.isDirectory = true;
                            instantiatedFiles.Add(script.gameObject);
                        }

                        foreach (string file in files)
                        {
                            filePrefabScript script = Instantiate(fileDisplayPrefab, fileDisplayParent).GetComponent<filePrefabScript>();
                            // The part after the last dot is used, so "a.b.png" yields "png".
                            if (file.Contains('.'))
                                script.extention = file.Split('.').Last();
                            else
                                script.extention = "";
                            script.fileName = file.Substring(currentPath.Length);
                            instantiatedFiles.Add(script.gameObject);
                        }

                    }
                    else
                    {
                        instantiatedFiles.Add(Instantiate(noFilePrefab, fileDisplayParent));
                    }
                }
                catch (System.UnauthorizedAccessException)
                {
                    instantiatedFiles.Add(Instantiate(noAccessPrefab, fileDisplayParent));
                    throw;
                }
            }
            //display drives
            else
            {
                // Each of the 26 letters is probed once as a drive root such as C:\. The order of
                // the string sets the order in which drives are listed.
                foreach (char letter in "AZERTYUIOPQSDFGHJKLMWXCVBN".ToCharArray())
                {
                    if (Directory.Exists(string.Format("{0}:\\", letter)))
                    {
                        filePrefabScript script = Instantiate(fileDisplayPrefab, fileDisplayParent).GetComponent<filePrefabScript>();
                        script.isDisk = true;
                        script.fileName = letter.ToString();
                        instantiatedFiles.Add(script.gameObject);
                    }
                }
            }
        }
        else
        {
            filePathInput.text = currentPath;
        }

        
    }

    /// <summary>
    /// Stores the width/height ratio when the lock is toggled, so SetExportResolution keeps the
    /// proportion the fields show now.
    /// </summary>
    public void ToogleLockRatio()
    {
        lockRatioEnabled = !lockRatioEnabled;
        lockRatioIcon.sprite = lockRatioEnabled ? lockRatioSriteOn : lockRatioSriteOff;
        oldRatio = float.Parse(exportResX.text) / float.Parse(exportResY.text);
    }
    /// <summary>
    /// Drops the last segment, so C:\Users\me\ becomes C:\Users. At a drive root such as C:\ only
    /// one segment is left and the trimmed path is two characters long, so the drive list is shown.
    /// In any other case nothing happens.
    /// </summary>
    public void GoToParentDirectory()
    {
        List<string> temp = currentPath.Split(new[] { '\\' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
        if (temp.Count > 1)
        {
            temp.RemoveAt(temp.Count - 1);
            string path = string.Join("\\", temp);
            DisplayPath(path);
        }
        else if (currentPath.TrimEnd('\\').Length == 2)
        {
            DisplayPath("");
        }
    }
    /// <summary>
    /// Go to previous path in history
    /// </summary>
    public void GoToPreviousPath()
    {
        // currentPath is set first and DisplayPath is told not to add to history, so moving
        // through history never truncates it.
        if (historyIndex > 0)
        {
            historyIndex--;
            currentPath = pathHistory[historyIndex];
            DisplayPath(currentPath, false);
        }
    }
    /// <summary>
    /// Go to next path in history
    /// </summary>
    public void GoToNextPath()
    {
        if (historyIndex < pathHistory.Count - 1)
        {
            historyIndex++;
            currentPath = pathHistory[historyIndex];
            DisplayPath(currentPath, false);
        }
    }
    /// <summary>
    /// Perform the Export operation
    /// </summary>
    public void WriteExportFile()
    {
        // An empty currentPath means the drive list is on screen, so no file is written and an
        // error message is shown instead.
        if (currentPath != "")
        {
            string extention;
            // fileType indexes 0 to 3 select png, jpg, tga and exr, both for the extension here
            // and for the encoder below.
            switch (fileType.value)
            {
                case 0:
                    extention = "png";
                    break;
                case 1:
                    extention = "jpg";
                    break;
                case 2:
                    extention = "tga";
                    break;
                case 3:
                    extention = "exr";
                    break;
                default:
                    extention = "jpg";
                    break;
            }

            byte[] bytes;

            switch (fileType.value)
            {
                case 0:
                    bytes = toExport.EncodeToPNG();
                    break;
                case 1:
                    bytes = toExport.EncodeToJPG();
                    break;
                case 2:
                    bytes = toExport.EncodeToTGA();
                    break;
                case 3:
                    bytes = toExport.EncodeToEXR();
                    break;
                default:
                    bytes = toExport.EncodeToPNG();
                    break;
            }

     
            // A failed write adds an error message, rethrows and leaves the export menu open. A
            // successful write closes the menu.
            try
            {
                File.WriteAllBytes(currentPath + "\\" + fileNameInput.text + "." + extention, bytes);
            }
            catch (System.Exception)
            {
                // Error messages go into instantiatedFiles, so the next DisplayPath removes them.
                instantiatedFiles.Add(Instantiate(exportErrorPrefab, exportErrorParent));
                throw;
            }

            toggleExportMenu();
        }
        else
        {
            instantiatedFiles.Add(Instantiate(exportErrorPrefab, exportErrorParent));
        }
    }
    /**
     * COLOR TAB
     */
    public void UpdateGradient(bool fast)
    {
        GradientAlphaKey[] alphas = new GradientAlphaKey[gradientKeys.Count];
        GradientColorKey[] colors = new GradientColorKey[gradientKeys.Count];
        for (int i = 0; i < gradientKeys.Count; i++)
        {
            GradientKey key = gradientKeys[i];
            alphas[i] = new GradientAlphaKey(key.alpha, key.time);
            colors[i] = new GradientColorKey(key.color, key.time);
        }
        generator.colorRange.SetKeys(colors, alphas);
        mainCam.backgroundColor = generator.colorRange.Evaluate(0.05f);

        Texture2D tex = new Texture2D(100, 1);
        for (int i = 0; i < 100; i++)
        {
            tex.SetPixel(i, 0, generator.colorRange.Evaluate((float)i / 100));
        }
        tex.Apply();
        // The previous preview is freed, so each update does not leave a sprite and texture behind.
        if (gradientPreviewSprite != null) { Destroy(gradientPreviewSprite.texture); Destroy(gradientPreviewSprite); }
        gradientPreview.sprite = gradientPreviewSprite = Sprite.Create(tex, new Rect(0, 0, 100, 1), Vector2.one / 2);

        // A fast pass keeps the current textures and asks for a quick render; ApplyColorSliders()
        // passes true.
        if (!fast)
            generator.deleteAllTextures();
        generator.instantiateImageOnCamera(fast);
    }
    public void NewGradientKey()
    {
        // At most eight keys are made, which is the number of color and alpha keys Unity's
        // Gradient accepts.
        if(gradientKeys.Count < 8)
            Instantiate(gradientKeyPrefab, gradientKeyParent).GetComponent<GradientKey>().Init();
    }
    /// <summary>
    /// Opening fades the menu in at local y 40 and refreshes its controls from currentGradientKey.
    /// Closing fades it out at y 50 with blocksRaycasts off, so the invisible menu catches no
    /// clicks.
    /// </summary>
    public void ToggleColorEditor(bool isOpen)
    {
        CanvasGroup canvas = colorMenu.GetComponent<CanvasGroup>();
        if (isOpen)
        {
            canvas.blocksRaycasts = true;
            LeanTween.alphaCanvas(canvas, 1, exportTweenDuration);
            LeanTween.moveLocalY(colorMenu, 40, exportTweenDuration).setEase(defaultTween);
            IMInstance.UpdateColorInterface();

        }
        else
        {
            canvas.blocksRaycasts = false;
            LeanTween.alphaCanvas(canvas, 0, exportTweenDuration);
            LeanTween.moveLocalY(colorMenu, 50, exportTweenDuration).setEase(defaultTween);
        }
    }
    /// <summary>
    /// apply color change at inputs
    /// default overload for direct calls
    /// </summary>
    public void ApplyColorSliders()
    {
        ApplyColorSliders(true);
    }
    /// <summary>
    /// Sliders run from 0 to 100 and key values from 0 to 1, so a saturation slider at 75 stores
    /// 0.75.
    /// </summary>
    public void ApplyColorSliders(bool fast)
    {
        if (currentGradientKey != null)
        {
            currentGradientKey.tint = colorSliders[0].value / 100;
            currentGradientKey.saturation = colorSliders[1].value / 100;
            currentGradientKey.brightness = colorSliders[2].value / 100;
            currentGradientKey.alpha = colorSliders[3].value / 100;
            UpdateColorInterface();
            UpdateGradient(fast);
        }
    }
    /// <summary>
    /// apply color change at sliders
    /// </summary>
    public void ApplyColorInputs()
    {
        // Uses the same 0 to 100 scale as the sliders. float.Parse throws on text that is not a
        // number, and a full render follows.
        if (currentGradientKey != null)
        {
            currentGradientKey.tint = float.Parse(colorInputs[0].text) / 100;
            currentGradientKey.saturation = float.Parse(colorInputs[1].text) / 100;
            currentGradientKey.brightness = float.Parse(colorInputs[2].text) / 100;
            currentGradientKey.alpha = float.Parse(colorInputs[3].text) / 100;

            UpdateColorInterface();
            UpdateGradient(false);
        }
    }
    /// <summary>
    /// Needs a selected currentGradientKey, since it reads it without a null check. Fields get
    /// rounded percentages and sliders the exact ones. The swatches are then recoloured: applyColor
    /// images take the key's hue, applySaturation its saturation and applyBrightess its brightness,
    /// each keeping its other HSV parts. preventSaturation images are forced to full saturation.
    /// </summary>
    public void UpdateColorInterface()
    {
        colorInputs[0].text = System.Math.Round(currentGradientKey.tint * 100).ToString();
        colorInputs[1].text = System.Math.Round(currentGradientKey.saturation * 100).ToString();
        colorInputs[2].text = System.Math.Round(currentGradientKey.brightness * 100).ToString();
        colorInputs[3].text = System.Math.Round(currentGradientKey.alpha * 100).ToString();

        colorSliders[0].value = currentGradientKey.tint * 100;
        colorSliders[1].value = currentGradientKey.saturation * 100;
        colorSliders[2].value = currentGradientKey.brightness * 100;
        colorSliders[3].value = currentGradientKey.alpha * 100;

        foreach (Image item in applyColor)
        {
            Color.RGBToHSV(item.color, out float _, out float s, out float v);
            item.color = Color.HSVToRGB(currentGradientKey.tint, s, v);
        }
        foreach (Image item in applySaturation)
        {
            Color.RGBToHSV(item.color, out float h, out _, out float v);
            item.color = Color.HSVToRGB(h, currentGradientKey.saturation, v);
        }
        foreach (Image item in applyBrightess)
        {
            Color.RGBToHSV(item.color, out float h, out float s, out _);
            item.color = Color.HSVToRGB(h, s, currentGradientKey.brightness);
        }
        foreach (Image item in preventSaturation)
        {
            Color.RGBToHSV(item.color, out float h, out _, out float v);
            item.color = Color.HSVToRGB(h, 1, v);
        }
    }
    /// <summary>
    /// Known names set a fixed color with full alpha, or for "transparent" a clear color with zero
    /// alpha. Unknown names change nothing, but the interface and gradient are still refreshed.
    /// </summary>
    public void ApplyColorPreset(string color)
    {
        if (currentGradientKey != null)
        {
            switch (color)
            {
                case "black":
                    currentGradientKey.color = new Color(0, 0, 0);
                    currentGradientKey.alpha = 1;
                    break;
                case "white":
                    currentGradientKey.color = new Color(1, 1, 1);
                    currentGradientKey.alpha = 1;
                    break;
                case "blue":
                    currentGradientKey.color = new Color(0.1f, 0.1f, 0.8f);
                    currentGradientKey.alpha = 1;
                    break;
                case "red":
                    currentGradientKey.color = new Color(0.9f, 0, 0);
                    currentGradientKey.alpha = 1;
                    break;
                case "transparent":
                    currentGradientKey.color = new Color(0, 0, 0, 0);
                    currentGradientKey.alpha = 0;
                    break;
                default:
                    break;
            }
            
        }
        UpdateColorInterface();
        UpdateGradient(false);
    }
    /// <summary>
    /// Needs a selected key. The key leaves gradientKeys before UpdateGradient rebuilds the
    /// gradient, because Destroy takes effect only at the end of the frame and the key would
    /// otherwise still be read.
    /// </summary>
    public void DeleteCurrentKey()
    {
        gradientKeys.Remove(currentGradientKey);
        Destroy(currentGradientKey.gameObject);
        currentGradientKey = null;
        ToggleColorEditor(false);
        UpdateGradient(false);
    }
    public void ColorMenuStartHover()
    {
        colorMenuHover = true;
    }
    public void ColorMenuEndHover()
    {
        colorMenuHover = false;
    }
    /**
     * INFO TAB
     * */
    public void UpdateCoordinates()
    {
        coordBarX.sizeDelta = new Vector2(Screen.width, 1);
        coordBarY.sizeDelta = new Vector2(1, Screen.height);

        Vector2 o = mainCam.WorldToScreenPoint(Vector2.zero);
        coordBarY.position = new Vector2(o.x, Screen.height / 2);
        coordBarX.position = new Vector2(Screen.width / 2, o.y);

        coordPointer.position = Input.mousePosition;
        Vector2 scaledPos = mainCam.ScreenToWorldPoint(Input.mousePosition);
        string sign1 = scaledPos.x > 0 ? "+" : "-";
        string sign2 = scaledPos.y > 0 ? "+" : "-";

        scaledPos.x = Mathf.Abs(scaledPos.x);
        scaledPos.y = Mathf.Abs(scaledPos.y);
        coordPointerText.text = $"{sign1} {scaledPos.x}\n{sign2} {scaledPos.y} i";
    }
    public void ToggleCoordinates()
    {
        ToggleCoordinates(!showCoordinates);
    }
    /// <summary>
    /// Only sets the flag that Update checks and fades the overlay over 0.2 s; hidden bars keep
    /// their last position.
    /// </summary>
    public void ToggleCoordinates(bool open)
    {
        showCoordinates = open;


        if (open)
        {
            LeanTween.alphaCanvas(coordCanvas, 1, 0.2f);
        }
        else
        {
            LeanTween.alphaCanvas(coordCanvas, 0, 0.2f);
        }
    }
}
