/*
 * Loads atlas descriptions once, on Awake, and answers lookups from them. Each name in atlasJSONs
 * is loaded as a text resource, its lines are joined and the text is parsed with MiniJSON into one
 * record per atlas: its name, its size and a list of named frame rectangles. GetMetaDataFor and
 * GetRectFor scan those records in order, match the name exactly, and return zero values on any
 * miss. They therefore only give real results after ParseAtlasJSONs has run.
 */
using UnityEngine;
using System.Collections;
using System.IO;

using MiniJSON;

/// <summary>
/// A frame whose entry has no "frame" object keeps a default Rect of zeros.
/// </summary>
internal class TextureFileInfo
{
    public string m_fileName;
    public Rect  m_frame;
}

internal class TextureAtlasInfo
{
    /// <summary>
    /// The resource path exactly as written in atlasJSONs; both lookups compare against this
    /// string.
    /// </summary>
    public string m_atlasName;
    public Vector2 m_size = new Vector2();
    public ArrayList m_files = new ArrayList();
}

public class BackWork : MonoBehaviour
{    
    public string[] atlasJSONs; // eg snowflake_000.json or snowflake_001.json
    /// <summary>
    /// Holds one TextureAtlasInfo per loaded atlas, in the same order as atlasJSONs.
    /// </summary>
    ArrayList m_atlasDatas = new ArrayList();

    void Awake()
    {
        ParseAtlasJSONs();
    }

    public void ParseAtlasJSONs()
    {
        // A non-empty list counts as already parsed, so a second call does nothing, even if an
        // earlier call stopped partway through.
        if(m_atlasDatas.Count > 0) return; // just parse once in case we have multiple levels

        for(int i=0; i<atlasJSONs.Length; i++)
        {
            string contents = string.Empty;
            TextAsset textContent = (TextAsset) Resources.Load(atlasJSONs[i], typeof(TextAsset));

            if(textContent == null)
            {
                Debug.Log("puzzles.txt not found or not readable");
                // Returning here ends the whole loop, so atlases listed after a missing one are
                // never loaded.
                return;
            }

            StringReader textReader = new StringReader(textContent.text);

            string textLine;            
            while(true)
            {
                textLine = textReader.ReadLine();
                if(textLine == null)
                    break;

                // Lines are joined with no separator, which keeps valid JSON valid unless a string
                // value spans several lines.
                contents += textLine;
            }
            
            TextureAtlasInfo atlasData = new TextureAtlasInfo();
            atlasData.m_atlasName = atlasJSONs[i];
            
            // Invalid JSON yields null, yet the atlas is still added below, with no frames and a
            // zero size.
            IDictionary   dict = Json.Deserialize( contents ) as IDictionary;
            if(dict != null)
            {
                // The IDictionary indexer gives null for a missing key, which the null checks rely
                // on; a "frames" value that is an object rather than an array makes this cast
                // throw.
                IList framesList = (IList)dict["frames"];
                if(framesList != null)
                {
                    for(int j=0; j<framesList.Count; j++)
                    {
                        IDictionary frameInfo = ( IDictionary )framesList[j];
                        
                        TextureFileInfo fileInfo = new TextureFileInfo();
                        fileInfo.m_fileName = (string)frameInfo["filename"];
                        
                        IDictionary frameData = ( IDictionary )frameInfo["frame"];
                        if(frameData != null)
                        {
                            // MiniJSON gives whole numbers as long, so a fractional value here
                            // would fail the cast.
                            long x = (long)frameData["x"];
                            long y = (long)frameData["y"];
                            long w = (long)frameData["w"];
                            long h = (long)frameData["h"];
                            
                            // The values are copied unchanged, e.g. x 64, y 0, w 32, h 32 gives
                            // Rect(64, 0, 32, 32), with no flip of the y axis.
                            fileInfo.m_frame = new Rect(x, y, w, h);
                        }
                        
                        atlasData.m_files.Add(fileInfo);
                    }
                }

                IDictionary metaData = ( IDictionary )dict["meta"];
                if(metaData != null)
                {
                    IDictionary size = ( IDictionary )metaData["size"];
                    if(size != null)
                    {
                        long w = (long)size["w"];
                        long h = (long)size["h"];
                        atlasData.m_size = new Vector2(w, h);
                    }
                }
            }

            m_atlasDatas.Add(atlasData);
        }

    }

    /// <summary>
    /// Returns the size of the first atlas with this exact name, or Vector2.zero when none matches
    /// or no size was read.
    /// </summary>
    public Vector2 GetMetaDataFor(string jsonFileName)
    {
        for(int i=0; i<m_atlasDatas.Count; i++)
        {
            TextureAtlasInfo atlasInfo = (TextureAtlasInfo)m_atlasDatas[i];
            if(atlasInfo.m_atlasName == jsonFileName)
            {
                return atlasInfo.m_size;
            }
        }

        return Vector2.zero;
    }
    /// <summary>
    /// Returns the first frame named imageFileName in any atlas with this name; a miss gives an
    /// all-zero Rect, which looks the same as a real frame stored with zeros.
    /// </summary>
    public Rect GetRectFor(string imageFileName, string jsonFileName)
    {
        for(int i=0; i<m_atlasDatas.Count; i++)
        {
            TextureAtlasInfo atlasInfo = (TextureAtlasInfo)m_atlasDatas[i];
            if(atlasInfo.m_atlasName == jsonFileName)
            {
                for(int j=0; j<atlasInfo.m_files.Count; j++)
                {
                    TextureFileInfo fileInfo = (TextureFileInfo)atlasInfo.m_files[j];

                    if(fileInfo.m_fileName == imageFileName)
                    {
                        return fileInfo.m_frame;
                    }
                }
            }
        }

        return new Rect(0,0,0,0);
    }
}
