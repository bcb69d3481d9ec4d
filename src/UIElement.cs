/*
 * Drives one on-screen UI piece: either a quad textured from a shared sprite atlas or a TextMesh
 * label. It handles the piece's placement, depth, scale, press and toggle states, and an optional
 * scroll-view role. Sprite frames are loaded once into a static dictionary, and each quad's UVs
 * and vertices are rebuilt from a captured baseline mesh whenever its image, slice size or scale
 * factor changes. Placement is a screen fraction, a fixed local position, or a world anchor
 * projected through the main camera, and Update reapplies it when the aspect or position changes.
 * Scroll views slide a container child by a pixel offset that follows drags, eases after release
 * and is clamped to bounds measured from the container's descendants. CacheCameras has to run
 * before any element's Awake or Update, because image, position and scroll math read the static
 * cameras.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class UIElement : MonoBehaviour {
	public bool isText;
	public bool isScrollView;
	public bool isNineSlice;
	
	/// <summary>
	/// Key into spriteData for the resting image; highlight is shown while pressed, and both keys
	/// are swapped for the toggled pair when the element is a toggle.
	/// </summary>
	public string image;
	public string highlight;
	/// <summary>
	/// UpdateImage overwrites width and height with the sprite's size in screen pixels, and
	/// fixedWidth and fixedHeight with the quad's size in world units.
	/// </summary>
	public float width;
	public float height;
	public float fixedWidth;
	public float fixedHeight;
	/// <summary>
	/// Without fixed positioning this is a screen fraction with y counted from the top;
	/// SetFixedPosition stores local coordinates here instead.
	/// </summary>
	public Vector2 position;
	public UIElement label;
	
	/// <summary>
	/// Last position actually applied; Update compares it with the public position to notice
	/// outside edits.
	/// </summary>
	private Vector2 _position;
	
	/// <summary>
	/// Pixels the pointer must travel vertically before a press on a scroll view turns into a drag.
	/// </summary>
	private static float scrollTolerance = 10f;

	public event TouchEventCallback onTouchUpInside;
	public event TouchEventCallback onTouchDownInside;

	private string currentImage;
	/// <summary>
	/// Written into the vertex colour alpha by SetColor; UpdateImage switches it to 127 for
	/// item-icon sprites and back to 255 for others.
	/// </summary>
	private byte currentTextureIndex = 255;
	private float depth;
	private Mesh mesh;
	private MeshCollider meshCollider;
	/// <summary>
	/// Starts at 0, so the first Update sees an aspect change and rebuilds the image and position.
	/// </summary>
	private float lastAspect;
	private bool fixedPositioning = false;
	private bool isAnchored = false;
	private Transform anchor;
	private bool isToggle;
	private bool toggled;
	private string toggledImage;
	private string toggledHighlight;
	private string toggleKey;
	private Color32 color;
	private bool depressed;
	private bool _passthrough;
	private bool _hidden;
	/// <summary>
	/// Bumped by each position transition; a running transition stops once the counter no longer
	/// matches the value it captured.
	/// </summary>
	private int currentTransitionTo;
	
	public float localizationScale = 1.0f;
	/// <summary>
	/// nineSliceWidth and nineSliceHeight are world offsets pushed onto the slice vertices; the
	/// texel fields keep the raw sizes SizeTo eases from.
	/// </summary>
	public float nineSliceWidth;
	public float nineSliceHeight;
	public float nineSliceTexelWidth;
	public float nineSliceTexelHeight;
	
	// scrolling
	private bool scrolling;
	private float scrollHeight;
	private float scrollMidpoint;
	/// <summary>
	/// scrollPosition, scrollTarget and the drag fields are GUI-camera screen y values in pixels,
	/// while scrollTop and scrollBottom are world y limits for the container.
	/// </summary>
	private float scrollPosition;
	private float scrollTarget;
	private float scrollTop;
	private float scrollBottom;
	private float startScrollPosition;
	private float scrollStart;
	private float lastPixelScrollOffset;
	private float lastMouseYPosition;
	
	private bool isVerticalScrollView;
	private bool isBasicScrollView;
	private UIElement scrollContainer;
	private Camera scrollCamera;
	
	private float _scale = 1.0f;
	private float _scaleFactor = 4.0f;
	private string _text = string.Empty;
	private bool _isPlayingAudio;
	
	private static bool loaded;
	private static Dictionary<string, SpriteData> spriteData;
	private static Dictionary<string, SpriteData> itemIconData;

	/// <summary>
	/// Captured from the first mesh of each kind that runs Awake, and every later element rebuilds
	/// from these, so all quads of a kind are expected to share that mesh's vertex layout.
	/// </summary>
	private static Vector2[] originalUV;
	private static Vector3[] originalVerts;
	
	private static Vector2[] original9SliceUV;
	private static Vector3[] original9SliceVerts;
	
	private static Camera mainCamera;
	private static Camera guiCamera;
	
	private Rect? _GUIScreenRect;

	private TextAnchor _textAnchor = TextAnchor.MiddleCenter;
	private Color _textColor = Color.white;
	
	/// <summary>
	/// Passthrough removes the collider so touches reach what lies beneath; turning it off rebuilds
	/// the collider only when the element is not hidden.
	/// </summary>
	public bool passthrough {
		get { return _passthrough; }
		set {
				_passthrough = value;
				if (_passthrough) DestroyCollider(); else if (!hidden) CreateCollider();
		}
	}
	
	/// <summary>
	/// Hiding disables the renderer and removes the collider; showing restores the collider only
	/// when passthrough is off.
	/// </summary>
	public bool hidden {
		get { return _hidden; }
		set {
				_hidden = value;
				renderer.enabled = !_hidden;
				if (_hidden) DestroyCollider(); else if (!passthrough) CreateCollider();
		}
	}
	
	public float scale {
		get { return _scale; }
		
		set {
				_scale = value;
				if (isText)
				{
					transform.localScale = Vector3.one * _scale * localizationScale * 0.0128f; // Magic number ironed in from experience with HVGA-Portrait sprites.
				}
				else
				{
					transform.localScale = Vector3.one * _scale;
				}
				// Adds 0.01 to the z scale, so z stays non-zero even when the scale is 0.
				transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z + 0.01f);
		}
	}
	
	public float scaleFactor {
		get { return _scaleFactor; }
		// The factor sizes the rebuilt vertices, so the mesh is regenerated at once.
		set {_scaleFactor = value; UpdateImage();}
	}
	
	public string text {
		get { return _text; }
		
		set {
			_text = value;
			if (isText) {
				GetComponent<TextMesh>().text = value;
				// The GameObject takes the text as its name.
				gameObject.name = value;
			}
		}
	}
	
	public TextAnchor textAnchor {
		get { return _textAnchor; }
		set {
			_textAnchor = value;
			if (isText) {
				GetComponent<TextMesh>().anchor = value;
			}
		}
	}
	
	public Color textColor {
		get { return _textColor; }
		set {
			// The alpha channel is always discarded and set to 0.
			value = new Color(value.r, value.g, value.b, 0f);
			_textColor = value;
			if (isText) {
				GetComponent<TextMesh>().color = value;
			}
		}
	}
	
	public bool isPlayingAudio {
		get { return _isPlayingAudio; }
		set { _isPlayingAudio = value; }
	}
	
	public int layer {
		get { return gameObject.layer; }
		set {
			gameObject.layer = value;
		}
	}
	
	public Rect GUIScreenRect {
		// The first read measures and caches the rect; later reads return that cache even after
		// the element moves, until UpdateScreenRect is called.
		get { return _GUIScreenRect.HasValue ? _GUIScreenRect.Value : UpdateScreenRect(); }
		set {}
	}
	
	public Rect UpdateScreenRect() {
		var rect = GetScreenRect();
		_GUIScreenRect = rect;
		return rect;
	}
	
	void DestroyCollider() {
		// Unity's Destroy removes the component at the end of the frame.
		if (meshCollider != null) Destroy(meshCollider);
	}
	
	void CreateCollider() {
		if (meshCollider == null) {
			meshCollider = gameObject.AddComponent<MeshCollider>();
			// The collider shares the sprite mesh, so the touch area matches the rebuilt quad.
			meshCollider.sharedMesh = mesh;
		}
	}
	
	public Vector2 fixedPosition {
		get { return new Vector2(transform.localPosition.x, transform.localPosition.y); }
		set { transform.localPosition = new Vector3(value.x, value.y, depth * 0.01f); }
	}
	
	/// <summary>
	/// Merges both frame tables into one dictionary, flagging entries from the second as item
	/// icons; a key present in both tables makes Dictionary.Add throw.
	/// </summary>
	public static void LoadSpriteData() {
		spriteData = new Dictionary<string, SpriteData>();
		Hashtable uiFrames = Game.LoadResourceTable("uiFrames");
		uiFrames = (Hashtable) uiFrames["frames"];
	    
		foreach (DictionaryEntry pair in uiFrames) {
			spriteData.Add((string) pair.Key, new SpriteData((string) pair.Key, (Hashtable) pair.Value, false));
		}
		
		Hashtable iconFrames = Game.LoadResourceTable("iconFrames");
		iconFrames = (Hashtable) iconFrames["frames"];
		
		foreach (DictionaryEntry pair in iconFrames) {
			spriteData.Add((string) pair.Key, new SpriteData((string) pair.Key, (Hashtable) pair.Value, true));
		}
		
		
		loaded = true;
	}
	
	void Awake() {
		// Text elements have no sprite mesh, so none of the mesh setup applies.
		if (!isText) {
			meshCollider = GetComponent<MeshCollider>();
			
			MeshFilter mf = GetComponent<MeshFilter>();
			if(mf) {
				mesh = mf.mesh;
				if (!loaded) LoadSpriteData();
				
				if (isNineSlice) {
					// The baseline is taken once per kind, before any UpdateImage has rewritten a
					// mesh.
					if (original9SliceVerts == null) {
						original9SliceUV = mesh.uv;
						original9SliceVerts = mesh.vertices;
					}
				} else {
					if (originalUV == null) {
						originalUV = mesh.uv;
						originalVerts = mesh.vertices;
					}
				}
				
				currentImage = image;
				UpdateImage();
			}
		}
	}
	
	public static void CacheCameras() {
		// Both cameras are refetched whenever either one is missing.
		if (mainCamera == null || guiCamera == null) { mainCamera = Camera.main; guiCamera = UI.GetUICamera();}
	}
	
	/// <summary>
	/// Uses the localized string for the key, or the key itself when there is none; either way
	/// localizationScale returns to 1 and is reapplied, which undoes any earlier fitting.
	/// </summary>
	public void SetText(string textKey) {
		Hashtable localData = UI.LocalStringData(textKey);
		
		if (localData != null) {
			localizationScale = 1.0f;
			text = localData["text"] as string;
			scale = _scale;
		} else {
		localizationScale = 1.0f;
			text = textKey;
		scale = _scale;
		}
	}
	
	/// <summary>
	/// The colour's alpha carries a texture index rather than opacity; text always gets 0, and
	/// quads get the index painted into every vertex colour.
	/// </summary>
	public void SetColor(Color32 color, byte textureIndex=255) {
		this.color = color;
				
		if (isText) {
			currentTextureIndex = 0;
			color.a = currentTextureIndex;
			textColor = color;
		} else {
			currentTextureIndex = textureIndex;
			color.a = currentTextureIndex;
			
			Color32[] newColors = new Color32[mesh.vertices.Length];
			for (int i = 0; i < newColors.Length; i++) {
				newColors[i] = color;
			}
			
			mesh.colors32 = newColors;
		}
	}
	
	
	public void SetImages(string image, string highlight) {
		this.image = image;
		this.highlight = highlight;
		// Resets the shown image to the resting one even when the element is a toggle in its
		// toggled state.
		currentImage = image;
		UpdateImage();
	}
	
	public void SetTogglable(string toggledImage, string toggledHighlight) {
		this.toggledImage = toggledImage;
		this.toggledHighlight = toggledHighlight;
		isToggle = true;
		// The image is not changed here; SetToggleState or a press refreshes it.
		toggled = false;
	}
	
	public void SetToggleState(bool state) {
		toggled = state;
		currentImage = GetToggleImage();
		UpdateImage();
	}
	
	public bool GetToggleState() {
		return toggled;
	}
	
	public string GetToggleImage() {
		if (toggled) return toggledImage; else return image;
	}
		
	/// <summary>
	/// Fixed elements get local z of depth*0.01, and others get world z of 1+depth*0.01, which
	/// matches the z UpdatePosition uses; depth 5 gives 1.05.
	/// </summary>
	public void SetDepth(float depth) {
		this.depth = depth;
		
		if (fixedPositioning) {
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, depth * 0.01f);
		} else {
			transform.position = new Vector3(transform.position.x, transform.position.y, 1 + (depth * 0.01f));
		}
	}
	
	public float GetDepth() {
		return depth;
	}
	
	public float GetX() {
		return position.x;
	}
	
	public float GetY () {
		return position.y;
	}
	
	public void Set9SliceSize(float width, float height) {
		const float LengthWithOutSlices = 150;
		const float HeightWithOutSlices = 150;
		
		nineSliceTexelWidth = width;
		nineSliceTexelHeight = height;
		
		// For example, a width of 450 with the default scale factor 4 gives (450-150)/2048*4*0.5 ≈
		// 0.293 world units added on each side.
		nineSliceWidth = (width - LengthWithOutSlices) / 2048 * _scaleFactor * 0.5f;
		nineSliceHeight = (height - HeightWithOutSlices) / 2048 * _scaleFactor * 0.5f;
		
		UpdateImage();
	}
	
	public void SetPosition(float x, float y) {
		position = new Vector2(x,y);
		
		fixedPositioning = false;
		
		// Keeping _position in step stops the next Update from treating this as an outside edit.
		_position = position;
		UpdatePosition();
	}
	
	public Vector2 GetPosition() {
		return position;
	}
	
	public Vector2 GetScreenPosition() {
		// Returns the screen point half the quad's world height above the pivot, which is the top
		// edge for a centred quad.
		return guiCamera.WorldToScreenPoint(transform.position + new Vector3(0, fixedHeight/2, 0));
	}
	
	public Rect GetScreenRect() {
		Vector2 screenPos = GetScreenPosition();
		if (isText) {
			// A BoxCollider added to a rendered object sizes itself to the renderer's bounds, so
			// it serves as a quick text-size probe and is discarded straight away.
			BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
			// Both axes are scaled by the x scale.
			Vector3 size = boxCollider.size * transform.localScale.x;
			Destroy (boxCollider);
			
			Vector3 widthWorld = transform.position + Vector3.right * size.x;
			Vector3 widthOnScreen = guiCamera.WorldToScreenPoint(widthWorld);
			
			Vector3 heightWorld = transform.position + Vector3.up * size.y;
			Vector3 heightOnScreen = guiCamera.WorldToScreenPoint(heightWorld);
			
			float screenWidth = widthOnScreen.x - screenPos.x;
			float screenHeight = heightOnScreen.y - screenPos.y;
			
			return new Rect(screenPos.x - screenWidth/2, screenPos.y - screenHeight/2, screenWidth, screenHeight);
		}
		
		// Briefly reparenting to the root turns localScale into the scale relative to the root;
		// the parent is restored right after.
		Transform parent = transform.parent;
		transform.parent = transform.root;
		float scaleX = transform.localScale.x;
		float scaleY = transform.localScale.y;
		transform.parent = parent;
		
		// Centred in x, and running down from the top point by the full pixel height.
		return new Rect(screenPos.x - width*scaleX*0.5f, screenPos.y - height*scaleY, width*scaleX, height*scaleY);
	}
	
	/// <summary>
	/// True when B lies entirely inside A; touching edges count as inside.
	/// </summary>
	private bool RectContains(Rect A, Rect B) {
		return A.xMin <= B.xMin && A.yMin <= B.yMin
			&& B.xMax <= A.xMax && B.yMax <= A.yMax;
	}
	
	
	/// <summary>
	/// Scales the font size of text to fit inside the given container box.
	/// </summary>
	/// <param name='container'>
	/// The container you want to fit the text inside.
	/// </param>
	/// <param name='padding'>
	/// The padding is the percentage of padding you want to apply to the box's size, so 5f is a 5% of padding gap around the box.
	/// </param>
	/// <param name='minimumSize'>
	/// The relative percentage of the original scale of the box, that you want to allow the font to be as small as.
	/// For example, 0.5f would mean you won't allow the font to become smaller than 50% of its original size.
	/// </param>
	/// <param name='canBreak'>
	/// Tells the UI whether or not it is allowed to break words up into smaller words or smaller settences.
	/// </param> 
	public void FitTextInside(UIElement container, float padding = 0f, float minimumSize = 0.5f, bool canBreak = true)
	{
		FitTextToRect(container.GetScreenRect(), padding, minimumSize, canBreak);
	}
	
	public void FitTextToRect(Rect bounds, float padding = 0f, float minimumSize = 0.5f, bool canBreak = true)
	{
		// Turns a percentage into a width fraction covering both sides: 5 becomes 0.1, so the text
		// is treated as 10% wider.
		padding /= 50f; // half of hundred, which is a unscaled way to make these values appear as percentages.
		
		// Earlier line breaks are removed, or turned into spaces outside the Asian-language case,
		// so the text is measured and rewrapped from one line.
		if (UI.isSupportedAsianLanguage) {
			text = _text.Replace("\n", string.Empty);
		} else {
			text = _text.Replace('\n', ' ');
		}
		float strLength = _text.Length;
		
		if (isText && strLength > 0)
		{
			Transform parent = transform.parent;
			// Measured under the root so GetScreenRect's scale read ignores parent scaling; the
			// parent is put back at the end.
			transform.parent = transform.root;
			
			// Reset the localization scale to the original scale
			// so we get the original screen rect back
			// since localizationScale is applied to screenRect
			// via the scale accessor of this class.
			localizationScale = 1.0f;
			scale = _scale;

			// Get the original size of the object.
			Rect elementBounds = GetScreenRect();
			
			// container isn't wide enough to contain element?
			if(!RectContains(bounds, elementBounds))
			{
				// Figure out how big the text would be with padding
				// If it can fit nicely, then just shrink the text
				// by that amount.
				float paddedSize = elementBounds.width + (elementBounds.width * padding);
				// Plain shrinking is used when the padded width at minimum scale still fits, or
				// when breaking is not allowed. Example: width 400 with padding 0.1 gives 440;
				// 440*0.5=220 is under a 300-pixel box, so the scale becomes 300/440 ≈ 0.68.
				if((paddedSize * minimumSize) < bounds.width || !canBreak)
				{
					localizationScale = bounds.width / paddedSize;
				}
				else
				{
					
					// Get how much 1 character takes up space with no padding or scale.
					float characterWidth = elementBounds.width / strLength;
					
					// Calculate the smallest scale we are allowed to be
					float minCharCount = characterWidth * minimumSize;
					
					// Calculate how many extra characters we can fit into our box at our minimum scale and no padding.
					int characterCount = (int)(bounds.width / minCharCount);
					// Capped at half the length so wrapping yields at least two lines. Example: 30
					// characters over 600 pixels is 20 per character, or 10 at half scale; a
					// 200-pixel box allows 20, capped to 15.
					characterCount = (int)Mathf.Min(characterCount, strLength / 2f);
					
					// Get the text and apply the automatic word wrap.
					if (UI.isSupportedAsianLanguage) {
						// The doubled braces survive string.Format, so a count of 15 gives
						// "(.{15}.)", and a newline follows every run of 16 characters.
						const string regex = @"(.{{{0}}}.)";
						
						string expression = string.Format(regex, characterCount);
						text = new Regex(expression).Replace(_text, "$1\n");
					} else {
						// With 15 this gives "(.{15})\s+": each match is 15 characters followed by
						// whitespace, and the whitespace is replaced by a newline.
						const string regex = @"(.{{{0}}})\s+";
						
						string expression = string.Format(regex, characterCount);
						text = new Regex(expression).Replace(_text, "$1\n");
					}
					
					// Recalculate the size of the element now that we added new lines.
					Rect newBounds = GetScreenRect();
					
					// After rewrapping, the scale is chosen so the padded new width fills the box.
					localizationScale = bounds.width / (newBounds.width + (newBounds.width * padding));
				}
				
				
				// Keep it for sane values.
				if(localizationScale > 1f) { localizationScale = 1f; }
				// Results above 1 or at or below 0 are reset, so fitting only ever shrinks the
				// text.
				if(localizationScale <= 0f) { Game.Log("Warning: localizationScale is less than or equal to 0."); localizationScale = 1f; }

				scale = _scale; // apply the new localizationScale.
			}
			
			transform.parent = parent;
		}
	}

	/// <summary>
	/// UpdatePosition leaves non-anchored fixed elements alone, so the mismatch with _position that
	/// Update then sees does not overwrite this local placement.
	/// </summary>
	public void SetFixedPosition(float x, float y) {
		position = new Vector2(x,y);
		transform.localPosition = new Vector3(x,y,depth * 0.01f);
		fixedPositioning = true;
	}
	
	/// <summary>
	/// Recurses through every descendant but does not touch current itself.
	/// </summary>
	public void SetLayerForAllChilderen(Transform current, int layer) {
		foreach(Transform child in current) {
			child.gameObject.layer = layer;
			SetLayerForAllChilderen(child, layer);
		}
	}
	
	public void SetParent(UIElement parent) {
		// Children of a scroll view go into its container, so they move when it scrolls.
		if (parent.isScrollView) {
			SetParent(parent.GetContainer());
		} else {
			gameObject.transform.parent = parent.gameObject.transform;
			int parentLayer = parent.layer;
			// The layer is copied down the subtree only when it differs, which keeps the element
			// visible to the same camera as its parent.
			if (layer != parentLayer) {
				layer = parentLayer;
				SetLayerForAllChilderen(transform, parentLayer);
			}
		}
	}
	
	public void SetParent(GameObject parent) {
		// This overload changes only the parent and leaves layers as they are.
		gameObject.transform.parent = parent.transform;
	}
	
	public void SetupScrollView(UIElement scrollContainer, Camera scrollCamera, bool isVerticalScrollView = true, bool isBasicScrollView = false) {
		this.scrollContainer = scrollContainer;
		this.scrollCamera = scrollCamera;
		this.isBasicScrollView = isBasicScrollView;
		this.isVerticalScrollView = isVerticalScrollView;
		// The starting offset is the element's pixel height, or its pixel width for a horizontal
		// view, as measured by UpdateImage.
		if (isVerticalScrollView) {
			scrollPosition = height;
		} else {
			scrollPosition = width;
		}
		scrollTarget = scrollPosition;
		scrolling = false;
		// Only basic views set the flag here; other views rely on isScrollView already being set.
		if (isBasicScrollView) {
			isScrollView = true;
		}
	}
	
	public UIElement GetContainer() {
		return scrollContainer;
	}
	
	public void CalculateScrollBounds() {
		// Wide sentinels, so the first child replaces both.
		float smallest = 99999;
		float largest = -99999;
		CalculateScrollBounds(null, ref largest, ref smallest);
	}
	
	/// <summary>
	/// Walks every descendant of the container and tracks the highest top edge and the lowest
	/// bottom edge in world y; elements contribute half their fixedHeight scaled by their local y
	/// scale.
	/// </summary>
	public void CalculateScrollBounds(Transform current, ref float largest, ref float smallest) {
		bool isRoot = false;
		if (current == null) {
			current = scrollContainer.transform;
			isRoot = true;
		}
		
		foreach (Transform child in current) {
			float position = child.position.y;
			float childLargest = position;
			UIElement childComponent = child.gameObject.GetComponent<UIElement>();
			if (childComponent != null) {
				float offset = childComponent.fixedHeight * child.localScale.y * 0.5f;
				position += offset;
				childLargest -= offset;
			}
			
			if (position > largest) {
				largest = position;
			}
			if (childLargest < smallest) {
				smallest = childLargest;
			}
			
			CalculateScrollBounds(child, ref largest, ref smallest);
		}
		
		if (isRoot) {
			Game.Log("scrollHeight: " + (largest-smallest));
			scrollHeight = largest - smallest;
			// scrollMidpoint is the container's y minus the content's centre.
			scrollMidpoint = scrollContainer.transform.position.y - (largest + smallest) * 0.5f;
			Game.Log("scrollMidpoint: " + scrollMidpoint);
			// Example: a view of fixedHeight 4 with content from -1 to 7 and the container at y 0
			// gives midpoint -3, top -5 and bottom -1, so the container may sit between -5 and -1.
			scrollTop = fixedHeight * 0.5f + scrollMidpoint - scrollHeight*0.5f;
			scrollBottom = -fixedHeight * 0.5f + scrollMidpoint + scrollHeight*0.5f;
			
			UpdateScrollPostion();
		}
	}
	
	public void SetWorldAnchor(GameObject newAnchor) {
		if (newAnchor == null) {
			isAnchored = false;
		} else {
			isAnchored = true;
			anchor = newAnchor.transform;
		}
	}
	
	public void UpdatePosition() {
		if (isAnchored) {
			// An anchor that has been destroyed takes this element with it.
			if (anchor == null) {
				isAnchored = false;
				Destroy(gameObject);
			} else {
				// Projects the anchor through the main camera, then maps that screen point back
				// into the GUI camera's world.
				Vector2 screenPos = mainCamera.WorldToScreenPoint(anchor.position);
				float x = screenPos.x;
				float y = screenPos.y;
				
				transform.position = guiCamera.ScreenToWorldPoint(new Vector3(x, y, 1 + (depth * 0.01f)));
			}
		} else {
			if (!fixedPositioning) {
				float x = (_position.x * Screen.width);
				// The y axis is flipped: (0.25, 0.1) on a 1024x768 screen becomes the pixel (256,
				// 691.2).
				float y = (1 - _position.y) * Screen.height;
				
				transform.localPosition = guiCamera.ScreenToWorldPoint(new Vector3(x,y,1 + (depth * 0.01f)));
			}
		}
	}
	
	private void UpdateImage() {
		if (!isText && currentImage != null && spriteData.ContainsKey(currentImage)) {
			// The object's name is the sprite key without its last four characters.
			gameObject.name = currentImage.Substring(0, currentImage.Length - 4);
			SpriteData sprite = spriteData[currentImage];
			float textureSize = 1;
			// Frame sizes and offsets divided by 2048 serve both as UV spans and, times the scale
			// factor, as the vertex extent.
			float width = sprite.frame.width/2048;
			float height = sprite.frame.height/2048;
			float x = sprite.frame.x / (2048.0f / textureSize);
			float y = sprite.frame.y/2048;
			
			Vector2[] newUV = new Vector2[mesh.uv.Length];
			Vector3[] newVerts = new Vector3[mesh.vertices.Length];
			
			float wOffset = 1;
			float hOffset = 1;
			
			for (int i = 0; i < mesh.uv.Length; i++) {
				if (isNineSlice) {
					// U is mirrored from the baseline and shifted by the frame offset, and V is
					// scaled by the frame height and offset from 1.
					newUV[i] = new Vector2(((1 - original9SliceUV[i].x) * width * textureSize) + x, (1 - original9SliceUV[i].y * height - y));
					// Each slice vertex is pushed further out on its own side by the slice
					// offsets, which stretches the middle while the corners keep their size.
					wOffset = original9SliceVerts[i].x > 0 ? -1 : 1;
					hOffset = original9SliceVerts[i].y > 0 ? -1 : 1;
					newVerts[i] = new Vector3(original9SliceVerts[i].x * -width * _scaleFactor + wOffset * nineSliceWidth, original9SliceVerts[i].y * -height * _scaleFactor + hOffset * nineSliceHeight, 0);
				} else {
					newUV[i] = new Vector2(((1 - originalUV[i].x) * width * textureSize) + x, (1 - originalUV[i].y * height - y));
					newVerts[i] = new Vector3(originalVerts[i].x * -width * _scaleFactor, originalVerts[i].y * -height * _scaleFactor, 0);
				}
			}
			
			// Vertex 1 is taken as a corner; doubling its screen distance from the camera centre
			// gives the pixel size, as if the quad sat at that centre.
			Vector2 screenPos = guiCamera.WorldToScreenPoint(newVerts[1]);
			
			this.width = Mathf.Abs((screenPos.x-(guiCamera.pixelWidth*0.5f))*2);
			this.height = Mathf.Abs((screenPos.y-(guiCamera.pixelHeight*0.5f))*2);
			
			fixedWidth = Mathf.Abs(newVerts[1].x * 2);
			fixedHeight = Mathf.Abs(newVerts[1].y * 2);
			
			mesh.uv = newUV;
			mesh.vertices = newVerts;
			// Non-basic scroll views store the baseline UVs in the red and green vertex channels,
			// with alpha 0, in place of a tint.
			if (isScrollView && !isBasicScrollView) {
				Color32[] newColors = new Color32[mesh.vertices.Length];
				for (int i = 0; i < newColors.Length; i++) {
					newColors[i] = new Color32((byte)(originalUV[i].x * 255.0f), (byte)(originalUV[i].y * 255.0f), 0, 0);
				}	
				mesh.colors32 = newColors;
			} else if (sprite.isItemIcon && currentTextureIndex == 255) {
				SetColor(color, 127);
			} else if (!sprite.isItemIcon && currentTextureIndex != 255) {
				SetColor(color, 255);
			}
			if (meshCollider != null) {
				meshCollider.sharedMesh = mesh;
			}
		}
	}
	
	/// <summary>
	/// Several ScaleTo calls can run at once; nothing cancels an earlier one.
	/// </summary>
	public void ScaleTo(float time, float targetScale, EasingDelegate ease = null, OnCompleteDelegate onComplete = null) {
		StartCoroutine(Transition(time, targetScale, ease, onComplete));
	}
	
	IEnumerator Transition(float time, float targetScale, EasingDelegate ease, OnCompleteDelegate onComplete) {
		float start = scale;
		float elapsed = 0;
		
		float t = 0;
		
		if (ease == null) ease = Easing.Linear.easeIn;
		
		// The loop also runs the frame where t first passes 1, and Mathf.Lerp clamps t, so the
		// scale finishes exactly on target for eases that overshoot 1.
		while (t <= 1) {
			elapsed += Time.deltaTime;
			
			t = ease(elapsed/time);
			
			// ease the scale of the element.
			scale = Mathf.Lerp(start, targetScale, t);
			
			UpdatePosition();
			
			yield return null;
		}
		
		if (onComplete != null) onComplete(this);
	}
	
	/// <summary>
	/// The default targetDepth of -99999 means the depth is left as it is.
	/// </summary>
	public void TransitionTo(float time, Vector2 destination, float targetDepth=-99999, EasingDelegate ease = null, OnCompleteDelegate onComplete = null) {
		StartCoroutine(Transition(time, destination, targetDepth, ease, onComplete));
	}
	
	IEnumerator Transition(float time, Vector2 destination, float targetDepth, EasingDelegate ease, OnCompleteDelegate onComplete) {
		currentTransitionTo++;
		
		// Fixed elements animate their local position; others animate the screen fraction.
		Vector2 start = position;
		if (fixedPositioning) {
			start = fixedPosition;
		}		
		
		float startDepth = depth;
		float elapsed = 0;
		
		float t = 0;
		
		int thisTransition = currentTransitionTo;
		
		if (ease == null) ease = Easing.Linear.easeIn;
		
		while (t <= 1 && currentTransitionTo == thisTransition) {
			elapsed += Time.deltaTime;
			
			t = ease(elapsed/time);
			
			if (fixedPositioning) {
				fixedPosition = Vector2.Lerp(start, destination, t);
			} else {
				// UpdatePosition reads _position, so this value takes effect when Update copies it
				// across on the next frame.
				position = Vector2.Lerp(start, destination, t);
			}
			
			if (targetDepth != -99999) {
				SetDepth(Mathf.Lerp(startDepth, targetDepth, t));
			}
			
			UpdatePosition();
			
			yield return null;
		}
		
		// A move cut short by a newer TransitionTo leaves the depth and the callback to that one.
		if (currentTransitionTo != thisTransition) yield break;
		
		// The final depth is snapped exactly, since the last loop value may be clamped short of
		// it.
		if (targetDepth != -99999) {
			SetDepth(targetDepth);
		}
		
		if (onComplete != null) onComplete(this);
	}
	
	public void SizeTo(float time, Vector2 targetSize, EasingDelegate ease = null, OnCompleteDelegate onComplete = null) {
		if (isNineSlice) {
			StartCoroutine(TransitionSize(time, targetSize, ease, onComplete));
		} else {
			Game.Log("Size To only works for 9 slices");
		}
	}
	
	/// <summary>
	/// Eases from the last sizes given to Set9SliceSize, so a slice that was never sized starts
	/// from 0.
	/// </summary>
	IEnumerator TransitionSize(float time, Vector2 targetSize, EasingDelegate ease, OnCompleteDelegate onComplete) {
		Vector2 start = new Vector2(nineSliceTexelWidth, nineSliceTexelHeight);
		float elapsed = 0;
		
		float t = 0;
		
		if (ease == null) ease = Easing.Linear.easeIn;
		
		while (t <= 1) {
			elapsed += Time.deltaTime;
			
			t = ease(elapsed/time);
			
			// ease the size of the element.
			float w = Mathf.Lerp(start.x, targetSize.x, t);
			float h = Mathf.Lerp(start.y, targetSize.y, t);
			// Each step rebuilds the whole mesh through UpdateImage.
			Set9SliceSize(w, h);
			
			UpdatePosition();
			
			yield return null;
		}
		
		if (onComplete != null) onComplete(this);
	}
	
	void Update() {
		// Only one branch runs per frame: an aspect change rebuilds the image and position, else a
		// position edit is applied, else an anchored element follows its anchor.
		if (lastAspect != mainCamera.aspect) {
			UpdateImage();
			UpdatePosition();
			lastAspect = mainCamera.aspect;
		} else if (_position.x != position.x || _position.y != position.y) {
			_position = position;
			UpdatePosition();
		} else if (isAnchored) {
			UpdatePosition();
		}
		
		if(isScrollView) {
			// A release anywhere ends the drag, even off the element.
			if(Input.GetMouseButtonUp(0)) {
				StopScrolling();
			}
			if (!scrolling && scrollPosition != scrollTarget) {
				// Moves an eighth of the way to the target each frame, snapping when within one
				// pixel; 0 toward 80 goes 10, then 18.75.
				scrollPosition = (scrollPosition*7+scrollTarget)/8;
				if (Mathf.Abs(scrollPosition-scrollTarget) < 1) {
					scrollPosition = scrollTarget;
				}
				UpdateScrollPostion();
			}
			
			if (isBasicScrollView) {
				UpdateChildVisibility(this, scrollContainer.transform);
			}
		}
		
		// A release anywhere restores the resting image after a press.
		if (depressed && Input.GetMouseButtonUp(0)) {
			MouseUp();
		}
	}
	
	/// <summary>
	/// Switches off renderers of descendants whose pivot lies outside the root's vertical extent;
	/// hidden elements are skipped so they stay off.
	/// </summary>
	void UpdateChildVisibility(UIElement root, Transform current) {
		foreach (Transform child in current) {
			UIElement childComponent = child.GetComponent<UIElement>();
			if (childComponent) {
				if (childComponent.transform.position.y < root.transform.position.y - root.fixedHeight*0.5f 
				|| childComponent.transform.position.y > root.transform.position.y + root.fixedHeight*0.5f) {
					if (!childComponent.hidden) {
						childComponent.renderer.enabled = false;
					}
				} else {
					if (!childComponent.hidden) {
						childComponent.renderer.enabled = true;
					}
				}
			}
			UpdateChildVisibility(root, child);
		}
	}
	
	void OnMouseDown() {
		if (isScrollView) {
			// A press on a scroll view is forwarded to the element under the pointer on the scroll
			// camera's layers, then drag tracking begins.
			UIElement childElement = UI.GetElementAtPoint(Input.mousePosition, scrollCamera.cullingMask);
			
			if (childElement != null) {
				childElement.MouseDown();
			}
				
			StartScrolling();
		} else {
			MouseDown();
		}
	}
	
	public void MouseDown() {
		depressed = true;		
		currentImage = highlight;
		// The toggled highlight replaces the plain one only when the toggle is on and that
		// highlight is not empty.
		if (isToggle && toggled && !toggledHighlight.Equals(string.Empty)) {
			currentImage = toggledHighlight;
		}
		UpdateImage();
		
		if (isPlayingAudio) Game.PlayAudio("selectSound");
				
		if (onTouchDownInside != null) onTouchDownInside(this);
	}
	
	public void MouseUp() {
		depressed = false;
		
		if (isToggle) {
			currentImage = GetToggleImage();
		} else {
			currentImage = image;
		}
		
		UpdateImage();
	}
	
	/// <summary>
	/// Unity calls this only when release happens over the collider that was pressed; scroll views
	/// forward it to the child under the pointer.
	/// </summary>
	void OnMouseUpAsButton() {
		if (isScrollView) {
			UIElement childElement = UI.GetElementAtPoint(Input.mousePosition, scrollCamera.cullingMask);
			
			if (childElement != null) {
				childElement.MouseUpAsButton();
			}
		} else {
			MouseUpAsButton();
		}
	}
	
	public void MouseUpAsButton() {
		if (isToggle) {
			// The state flips before the callback, so handlers read the new state.
			toggled = !toggled;
			currentImage = GetToggleImage();
			UpdateImage();
		}
		
		if (onTouchUpInside != null) onTouchUpInside(this);
	}
	
	/// <summary>
	/// Converts between world y and GUI-camera screen y at x 0, the two units the scroll code moves
	/// between.
	/// </summary>
	float WorldToScrollPoint(float world) {
		return guiCamera.WorldToScreenPoint(new Vector3(0,world,0)).y;
	}
	
	float ScrollToWorldPoint(float scroll) {
		return guiCamera.ScreenToWorldPoint(new Vector3(0,scroll,0)).y;
	}
	
	void StartScrolling() {
		scrollStart = Input.mousePosition.y;
		lastMouseYPosition = scrollStart;
		// The drag state is reset here, but scrolling only begins in OnMouseDrag once the
		// tolerance is exceeded.
		startScrollPosition = scrollPosition;
		scrollTarget = scrollPosition;
	}
	
	void StopScrolling() {
		scrolling = false;
		scrollTarget = scrollPosition;
		// A last-frame movement of more than a pixel flings the target 60 pixels further in that
		// direction.
		if (Mathf.Abs(lastPixelScrollOffset) > 1) {
			float dir = lastPixelScrollOffset < 0 ? -1 : 1;
			scrollTarget = scrollPosition + 60 * dir;
		}
		// The fling is used once, so a later release with no drag does not repeat it.
		lastPixelScrollOffset = 0;
		
		// The target is clamped in world units so the container stays within the scroll bounds.
		float world = ScrollToWorldPoint(scrollTarget);
		
		if (world < scrollTop) {
			scrollTarget = WorldToScrollPoint(scrollTop);
		}
		if (world > scrollBottom) {
			scrollTarget = WorldToScrollPoint(scrollBottom);
		}
	}
	
	public void SetScrollPosition(float scrollPercentage) {
		// Inverted, so 0 maps to scrollTop and 1 to scrollBottom; with top -5 and bottom -1, 0.25
		// gives world -4.
		scrollPercentage = 1f - Mathf.Clamp01(scrollPercentage);
		
		float world = scrollBottom + ((scrollTop - scrollBottom) * scrollPercentage);
		
		scrollTarget = WorldToScrollPoint(world);
		// The position is set together with the target so the jump happens without easing.
		scrollPosition = scrollTarget;
		
		UpdateScrollPostion();
	}
	
	/// <summary>
	/// The inverse of SetScrollPosition, read from the target so an ongoing ease reports where it
	/// will stop.
	/// </summary>
	public float GetScrollPosition() {
		float world = ScrollToWorldPoint(scrollTarget);
		float percentage = (world - scrollBottom) / (scrollTop - scrollBottom);
		
		return 1f - Mathf.Clamp01(percentage);
	}
	
	void UpdateScrollPostion() {
		float world = ScrollToWorldPoint(scrollPosition);
		// The container is pinned at local x 0 and only its y follows the scroll.
		scrollContainer.SetFixedPosition(0,world);
	}
	
	void OnMouseDrag() {
		if (isScrollView) {
			float pixelScrollOffset = Input.mousePosition.y;
			// The per-frame movement is kept for the release fling, while delta is the total drag
			// since the press.
			lastPixelScrollOffset = pixelScrollOffset - lastMouseYPosition;
			lastMouseYPosition = pixelScrollOffset;
			
			float delta = pixelScrollOffset - scrollStart;
			
			if (!scrolling && Mathf.Abs(delta) > scrollTolerance) {
				scrolling = true;
			}
			
			if (scrolling) {
				// Following the pointer is not clamped; the bounds apply only when StopScrolling
				// sets the target.
				scrollPosition = startScrollPosition + delta;
				scrollTarget = scrollPosition;
				UpdateScrollPostion();
			}
		}
	}
}
