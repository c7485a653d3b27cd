/*
 * Swaps the main texture of the object's shared material to show a button's state. A plain button
 * shows texture2 while held and texture1 again on release. A toggle ignores touches for display
 * and changes only through SetState.
 */
using UnityEngine;

public class ButtonState : MonoBehaviour
{
    public bool m_bPressed = false;

    public Texture2D m_texture1;
    public Texture2D m_texture2;

    public bool m_isToggle = false;
    public int m_state = 1;

    // Use this for initialization
    void Awake()
    {
        // Setting sharedMaterial changes every renderer that uses this material, not just this
        // button.
        if(m_texture1)
            gameObject.renderer.sharedMaterial.mainTexture = m_texture1;
    }

    public void TouchDown()
    {
        m_bPressed = true;

        if(!m_isToggle)
        {
            if(m_texture2)
                gameObject.renderer.sharedMaterial.mainTexture = m_texture2;
        }
    }
    public void TouchUp()
    {
        if(!m_isToggle)
        {
            if(m_texture1)
                gameObject.renderer.sharedMaterial.mainTexture = m_texture1;
        }
        else if(m_isToggle && m_bPressed)
        {
        }

        m_bPressed = false;
    }

    /// <summary>
    /// For a toggle, state 1 shows texture1 and any other value shows texture2; a plain button
    /// ignores the call.
    /// </summary>
    public void SetState(int state)
    {
        if(m_isToggle)
        {
            m_state = state;

            if(m_state == 1)
                gameObject.renderer.sharedMaterial.mainTexture = m_texture1;
            else
                gameObject.renderer.sharedMaterial.mainTexture = m_texture2;
        }
    }
}
