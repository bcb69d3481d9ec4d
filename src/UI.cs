/*
 * A scene-wide MonoBehaviour singleton that builds UI elements from prefabs, parents them under
 * itself, owns the UI camera and answers raycast hit tests against UI colliders. Awake sets the
 * static instance and creates the camera, so the static factories work only after it has run. The
 * factories configure each element in a fixed sequence of images or size, depth, scale, position
 * and color. It also looks up localized strings with language fallback and clears the per-frame
 * touch flag in LateUpdate.
 */
using UnityEngine;
using System.Collections;
using System;

public class UI : MonoBehaviour {
    public GameObject elementPrefab;
    public GameObject nineSlicePrefab;
    public GameObject textElementPrefab;
    public GameObject scrollViewPrefab;
    public GameObject cameraPrefab;

    public Camera UICamera;

    public static Hashtable strings = null;

    public static UI instance;

    /// <summary>
    /// Cleared in LateUpdate, so a capture set during a frame lasts only until the end of that
    /// frame.
    /// </summary>
    public static bool touchCaptured;

    public GameObject UIDimmer;

    public GameObject focusDimmer;

    public static bool isSupportedAsianLanguage;

    void Awake()
    {
        UI.instance = this;

        transform.position = Vector3.zero;

        var cameraObject = (UnityEngine.GameObject.Instantiate(cameraPrefab, Vector3.zero, Quaternion.identity)) as GameObject;
        UICamera = cameraObject.GetComponent<UnityEngine.Camera>();
        UICamera.transform.parent = transform;
        UICamera.transform.localPosition = Vector3.zero;

        // Run here and again in every Update.
        UIElement.CacheCameras();

        isSupportedAsianLanguage = false;
    }

    #region Texture Atlas

    /// <summary>
    /// Reloads the scene at build index 1 when refreshScene is true.
    /// </summary>
    public static void UpdateFontTexture(string lang = null, bool refreshScene = true)
    {
        if (lang == null) {
            lang = Game.GetLanguageCode();
        }

        if (refreshScene) {
            Application.LoadLevel(1);
        }
    }
    #endregion


    public static UIElement Create(string image, string highlight, float x, float y, float depth)
    {
        // Spawned at Vector3.up, then placed by SetPosition below.
        var element = UnityEngine.GameObject.Instantiate(instance.elementPrefab, Vector3.up, Quaternion.identity) as GameObject;
        element.transform.parent = instance.transform;
        var uiElement = element.GetComponent<UIElement>();

        uiElement.SetImages(image, highlight);

        uiElement.SetDepth(depth);

        uiElement.scale = 1f;

        uiElement.SetPosition(x, y);

        uiElement.SetColor(new Color32(255, 255, 255, 255), 255);

        return uiElement;

    }

    /// <summary>
    /// Same sequence as Create, but from the nine-slice prefab, with the slice size set before the
    /// images.
    /// </summary>
    public static UIElement CreateRect(string image, string highlight, float x, float y, float width, float height, float depth)
    {
        var element = UnityEngine.GameObject.Instantiate(instance.nineSlicePrefab, Vector3.up, Quaternion.identity) as GameObject;
        element.transform.parent = instance.transform;
        var uiElement = element.GetComponent<UIElement>();

        uiElement.Set9SliceSize(width, height);

        uiElement.SetImages(image, highlight);

        uiElement.SetDepth(depth);

        uiElement.scale = 1f;

        uiElement.SetPosition(x, y);

        uiElement.SetColor(new Color32(255, 255, 255, 255), 255);

        return uiElement;
    }

    /// <summary>
    /// A plain element from Create, given the images to show when toggled.
    /// </summary>
    public static UIElement CreateToggle(string image, string highlight, string toggledImage, float x, float y, float depth, string toggledHighlight = "")
    {
        var element = Create(image, highlight, x, y, depth);
        element.SetTogglable(toggledImage, toggledHighlight);
        return element;
    }

    public static UIElement CreateText(string text, float x = 0f, float y = 0f, float depth = 0f)
    {

        var element = (GameObject.Instantiate(instance.textElementPrefab, Vector3.zero, Quaternion.identity)) as GameObject;
        element.transform.parent = instance.transform;
        var uiElement = element.GetComponent<UIElement>();

        uiElement.SetDepth(depth);
        uiElement.SetPosition(x, y);
        uiElement.scale = 1;
        uiElement.SetText(text);

        uiElement.SetColor(new Color32(255, 255, 255, 0), 255);

        return uiElement;
    }

    /// <summary>
    /// The label sits at the button's origin at depth -1, is fitted inside the button, and is
    /// stored on element.label so callers can reach it later.
    /// </summary>
    public static UIElement CreateButton(string label, string image, string highlight, float x, float y, float depth)
    {
        UIElement element = Create(image, highlight, x, y, depth);
        var buttonLabel = CreateText(label, 0, 0, -1);
        buttonLabel.SetParent(element);
        buttonLabel.SetFixedPosition(0, 0);
        buttonLabel.FitTextInside(element, 0, 0.5f);

        element.label = buttonLabel;

        return element;
    }

    /// <summary>
    /// A hidden square element used only as a parent for grouping other elements.
    /// </summary>
    public static UIElement CreateContainer(float x, float y, float depth)
    {
        var element = UnityEngine.GameObject.Instantiate(instance.elementPrefab, Vector3.up, Quaternion.identity) as GameObject;
        element.transform.parent = instance.transform;
        element.name = "container";
        var uiElement = element.GetComponent<UIElement>();

        uiElement.SetImages("square.png", "square.png");
        uiElement.SetDepth(depth);
        uiElement.SetPosition(x, y);
        uiElement.hidden = true;
        uiElement.scale = 1;
        return uiElement;
    }

    /// <summary>
    /// The most recent dimmer from CreateDimmer; CreateFocusDimmer does not set it.
    /// </summary>
    public static GameObject activeDimmer;

    public static GameObject CreateDimmer(float depth)
    {
        GameObject dim = GameObject.Instantiate(instance.UIDimmer, Vector3.zero, Quaternion.identity) as GameObject;
        dim.transform.parent = instance.transform;
        // Depth is scaled into z by 0.01, so a depth of 5 gives z 0.05.
        dim.transform.localPosition = new Vector3(0, 0, depth * 0.01f);

        activeDimmer = dim;

        return dim;
    }

    public static GameObject CreateFocusDimmer(float depth)
    {
        
        GameObject dim = GameObject.Instantiate(instance.focusDimmer, Vector3.zero, Quaternion.identity) as GameObject;
        dim.transform.parent = instance.transform;
        dim.transform.localPosition = new Vector3(0, 0, depth * 0.01f);
        dim.transform.localScale = new Vector3(4f, 4f, 1f);
        // Removing the collider keeps the focus dimmer out of the raycasts in GetElementAtPoint.
        Destroy(dim.transform.collider);
        return dim;
    }

    /// <summary>
    /// Scroll content is drawn by a separate camera into a render texture that is shown on the
    /// scroll element's material. That camera sees only layer 31 and clears to transparent, and the
    /// content container is put on that layer.
    /// </summary>
    public static UIElement CreateScrollView(UIElement parent)
    {
        int UILAYER = 31;
        var element = UnityEngine.GameObject.Instantiate(instance.scrollViewPrefab, Vector3.up, Quaternion.identity) as GameObject;
        element.transform.parent = instance.transform;
        var uiElement = element.GetComponent<UIElement>();

        uiElement.SetImages(parent.image, parent.image);
        uiElement.SetParent(parent);

        uiElement.scale = 1;
        uiElement.SetDepth(-0.1f);
        uiElement.SetFixedPosition(0, 0);

        var cameraObject = (UnityEngine.GameObject.Instantiate(instance.cameraPrefab, Vector3.zero, Quaternion.identity)) as GameObject;
        Camera scrollCamera = cameraObject.GetComponent<UnityEngine.Camera>();
        scrollCamera.backgroundColor = new Color32(0, 0, 0, 0);
        scrollCamera.clearFlags = CameraClearFlags.SolidColor;
        scrollCamera.cullingMask = 1 << UILAYER;
        scrollCamera.transform.parent = element.transform;
        scrollCamera.transform.localPosition = new Vector3(0, 0, -2f);
        // Taken from the parent's fixed height times -0.5 and the scroll view's world y scale.
        scrollCamera.orthographicSize = parent.fixedHeight * -0.5f * element.transform.lossyScale.y;


        // Twice the parent's size with a 16-bit depth buffer; a 300 by 200 parent gives 600 by
        // 400.
        RenderTexture texture = new RenderTexture((int)parent.width * 2, (int)parent.height * 2, 16);
        scrollCamera.targetTexture = texture;
        uiElement.gameObject.renderer.material.mainTexture = texture;

        // parenting the scroll view to the container

        UIElement container = CreateContainer(0, 0, 0);
        container.SetParent(element);
        container.SetDepth(-0.1f); // scroll window should be in FRONT of its container for layering purposes.
        container.SetFixedPosition(0, 0);
        container.layer = UILAYER;

        // SetupScrollView receives the container and camera, which now share the scroll view as
        // parent.
        uiElement.SetupScrollView(container, scrollCamera);

        return uiElement;

    }

    /// <summary>
    /// Returns a function the caller calls repeatedly; progress and position are captured, so they
    /// persist between calls for this bar.
    /// </summary>
    public static ProgressBarDelegate CreateProgressBar(UIElement parent, float startPosition, float endPosition, float fixedY, Color32 barColor)
    {
        var bar = CreateRect("nine-slice-squircle.png", "nine-slice-squircle.png", 0.5f, fixedY - 0.00072202f, 100, 100, -1);
        if (parent != null) {
            bar.SetParent(parent);
        }

        bar.scale = 0.2333f;
        bar.SetColor(barColor, 255);
        bar.SetFixedPosition(0, fixedY);

        float progress = 0;
        var position = startPosition;

        float horizontalScale = Mathf.Abs(startPosition - endPosition) * 2048;

        return (float targetProgress) => {
                   targetProgress = Mathf.Clamp01(targetProgress);
                   // Each call moves a quarter of the way toward the clamped target: from 0 toward
                   // 1 it gives 0.25, then 0.4375.
                   progress = (3 * progress + targetProgress) / 4;
                   // The bar moves from start toward end by half of progress.
                   position = Mathf.Lerp(startPosition, endPosition, progress / 2);
                   bar.SetFixedPosition(position, fixedY);
                   // Width example: start 0.2 and end 0.6 give horizontalScale 819.2, so progress
                   // 0.25 gives (int)(1019.2 × 0.25) = 254, while progress 0.05 gives 50, which is
                   // raised to the minimum of 100.
                   float scale = (int)((horizontalScale + 200) * progress);
                   if (scale < 100) {
                       scale = 100;
                   }
                   bar.Set9SliceSize(scale, 100);
                   return progress;
               };
    }

    public static Camera GetUICamera()
    {
        return instance.UICamera;
    }

    /// <summary>
    /// Casts a ray from the UI camera through the screen point, up to distance 100, masked by the
    /// given layers or else the camera's own mask; returns null on a miss or when the hit object
    /// has no UIElement.
    /// </summary>
    public static UIElement GetElementAtPoint(Vector2 point, int? cullingMask = null)
    {
        UIElement element = null; 

        Camera camera = instance.UICamera;

        if (cullingMask == null) {
            cullingMask = camera.cullingMask;
        }

        Ray ray = camera.ScreenPointToRay(new Vector3(point.x, point.y, 0));
        RaycastHit hit;
        
        if (UnityEngine.Physics.Raycast(ray, out hit, 100, (int)cullingMask)) {
            var hitObject  = hit.collider.gameObject;
            element = hitObject.GetComponent<UIElement>();
        }

        return element;
    }

    public static bool ContainsElementAtPoint(Vector2 point)
    {
        UIElement element = GetElementAtPoint(point);
        // A hit counts only while the element's renderer is enabled.
        return element != null && element.renderer.enabled;
    }

    /// <summary>
    /// Loads the string table once, picks the device language, falls back to "en" when that
    /// language is absent, and always maps "tr" to "en". Returns the language entry only when it
    /// has "text", otherwise null.
    /// </summary>
    public static Hashtable LocalStringData(string id)
    {
        if (strings == null) {
            strings = Game.LoadResourceTable("strings");
        }

        if (strings.ContainsKey(id)) {
            Hashtable data = strings[id] as Hashtable;
            string lang = Game.GetLanguageCode();

            if (data != null) {
                if (!data.ContainsKey(lang) && data.ContainsKey("en")) {
                    lang = "en";
                }

                if(lang.Equals("tr")) {
                    lang = "en";
                }
                
                Hashtable table = data[lang] as Hashtable;
                // Side effect: every lookup of a known id updates this flag for the language
                // chosen.
                isSupportedAsianLanguage = Game.IsSupportedAsianLanguage(lang);
                if (table != null && table.ContainsKey("text")) {
                    return table;
                }
            }

        }

        return null;
    }
    void Update()
    {
        // Runs every frame in addition to Awake.
        UIElement.CacheCameras();
    }

    void LateUpdate()
    {
        touchCaptured = false;
    }
}
