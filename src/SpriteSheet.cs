/*
 * Shows one image from a texture atlas. It asks the BackWork object for the atlas size and the
 * image's pixel rectangle, scales the object to match, then points the shared material's texture
 * offset and scale at that rectangle.
 */
using UnityEngine;


public class SpriteSheet : MonoBehaviour {

	public Material material;
	public string atlasFilePath;
	public string [] imageFileName;
	public bool enableAnimation;
	public int fps;
	public float scaleDownFactor = 1f;
	
	private Vector2 offset;
	private Vector2 size;
	private Vector2 textureAtlasSize;
	private Vector2 convertedSize;
	private Vector2 convertedOffset;
	

	// Use this for initialization
	void Start () 
	{
		if (imageFileName.Length > 0) 
		{
			doWork();
		}
	}

	public void doWork () {
		createOffsetsAndSizes();
		
		// Because sharedMaterial is changed, every object using this material shows the same
		// region.
		renderer.sharedMaterial.SetTextureOffset ("_MainTex", convertedOffset);
		renderer.sharedMaterial.SetTextureScale ("_MainTex", convertedSize);
	}
	
	void createOffsetsAndSizes()
	{		
		BackWork back = GameObject.Find("BackWork").GetComponent<BackWork>();
		textureAtlasSize = back.GetMetaDataFor(atlasFilePath);
		
		Rect baseRect;

		baseRect = back.GetRectFor(imageFileName[0], atlasFilePath);
		offset = new Vector2(baseRect.x, baseRect.y);
		size = new Vector2(baseRect.width, baseRect.height);
		// A width of 200 pixels with factor 1 gives an x scale of 2; y is kept.
		transform.localScale = new Vector3(size.x / (scaleDownFactor * 100), transform.localScale.y, size.y / (scaleDownFactor * 100));
		
		convertedSize = new Vector2(size.x / textureAtlasSize.x, size.y / textureAtlasSize.y);
		// Atlas y counts down from the top, so the offset is flipped: y 0 with height 0.25 gives
		// 0.75.
		convertedOffset = new Vector2(offset.x / textureAtlasSize.x, 1f - offset.y / textureAtlasSize.y - convertedSize.y);
	}
}
