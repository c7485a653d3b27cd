using UnityEngine;
using System.Collections;


public class SpriteSheetAnimation : MonoBehaviour 
{

	public Material material;
	public string atlasFilePath;
	public string [] imageFileName;
	public bool enableAnimation;
	public int fps;
	public float scaleDownFactor = 1f;
	
	private Vector2 offset;
	private Vector2 size;
	private Vector2 textureAtlasSize;

	// Use this for initialization
	void Start () 
	{
		if (imageFileName.Length > 0) 
		{
			// create a new material so that each image has its own unique material so can display different images at the same time.
			// if this statement is not there then if only one image is searched for sprite sheet, correct images will be displayed
			//  but there is no way of displaying multiple images on one sheet at the same time. 
			//  eg: if only one image is searched then correct image wll be shown, but if there are two images in the scene with only 
			//      one image searched by name them both images will use the same and one image. this results in an undesirable situation
			//		as both the images will use the data from that single image.
			Material newMat = new Material(material);
			// From here sharedMaterial is newMat, so the sharedMaterial calls below change only
			// this object.
			gameObject.renderer.material = newMat;
			doWork();
		}
	}

	/// <summary>
	/// One entry per imageFileName in the same order, filled in Start; frame i uses entry i.
	/// </summary>
	ArrayList convertedSizes = new ArrayList();
	ArrayList convertedOffsets = new ArrayList();
	void Update()
	{
		if(enableAnimation)
		{
			changeToNextImage();
		}
	}

	public void doWork () {
		createOffsetsAndSizes();
		
		renderer.sharedMaterial.SetTextureOffset ("_MainTex", (Vector2)convertedOffsets[0]);
		renderer.sharedMaterial.SetTextureScale ("_MainTex", (Vector2)convertedSizes[0]);
	}
	
	void createOffsetsAndSizes()
	{		
		BackWork back = GameObject.Find("BackWork").GetComponent<BackWork>();
		textureAtlasSize = back.GetMetaDataFor(atlasFilePath);
		
		Rect baseRect;
		Vector2 convertedRectSize;
		Vector2 convertedRectOffset;
		
		for(int i=0;i<imageFileName.Length;i++)
		{
			baseRect = back.GetRectFor(imageFileName[i], atlasFilePath);
			offset = new Vector2(baseRect.x, baseRect.y);
			size = new Vector2(baseRect.width, baseRect.height);
			// This is set on every pass, so the scale ends up matching the last image.
			transform.localScale = new Vector3(size.x / (scaleDownFactor * 100), transform.localScale.y, size.y / (scaleDownFactor * 100));
			
			convertedRectSize = new Vector2(size.x / textureAtlasSize.x, size.y / textureAtlasSize.y);
			convertedRectOffset = new Vector2(offset.x / textureAtlasSize.x, 1f - offset.y / textureAtlasSize.y - convertedRectSize.y);
			convertedSizes.Add(convertedRectSize);
			convertedOffsets.Add(convertedRectOffset);
		}
	}
	
	/// <summary>
	/// -1 matches no frame, so the first frame is always applied.
	/// </summary>
	private int lastFrameIndex = -1;
	
	void changeToNextImage()
	{
		// At fps 10 and 1.25 s the index is 12, which is frame 0 with 3 images. At least one image
		// name is needed, since % 0 throws.
		int index = (int)(Time.time * fps);
		// as the images which are in rows and columns in the texture are addresed with row index and column index and row or column index can not exceed the number of rows and columns respectively
		// imageFileName.Length is considered because its the length of the array that is to be animated.
		// this equation remainder gives us a value like: 0, 1, 2, 0, 1, 2, 0... when imageFileName.Length is 3 and index is 0, 1, 2, 3, 4, 5, 6...
		index = index % imageFileName.Length;

		// when lastFrameIndex and index are same it means that the index value has not changed and texture doesnt need to be updated and so skip that part.
		if (lastFrameIndex == index) {
			return;
		} else {
			lastFrameIndex = index;
		}			
		renderer.sharedMaterial.SetTextureOffset ("_MainTex", (Vector2)convertedOffsets[index]);
		renderer.sharedMaterial.SetTextureScale ("_MainTex", (Vector2)convertedSizes[index]);
	}


	/*
	 * switches to the image based on its index
	 */
	public void ChangeToImageIndex(int index)
	{
		// index must be 0 to imageFileName.Length - 1. With enableAnimation on, the next Update
		// replaces this frame when the time-based index differs.
		if (lastFrameIndex == index) {
			return;
		} else {
			lastFrameIndex = index;
		}
		renderer.sharedMaterial.SetTextureOffset ("_MainTex", (Vector2)convertedOffsets[index]);
		renderer.sharedMaterial.SetTextureScale ("_MainTex", (Vector2)convertedSizes[index]);
	}
}
