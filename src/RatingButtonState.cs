/*
 * Swaps a renderer's texture to show a button's held, released or set state; because the shared
 * material is changed, every renderer using that material changes too.
 */
using UnityEngine;

public class RatingButtonState : MonoBehaviour {
	
    public bool m_bPressed                  = false;
    public Texture2D m_texture1;
    public Texture2D m_texture2;
    public bool m_isToggle;

    public int m_state                      = 1;

	void Awake () 
	{
		if (m_texture1)
		{
				gameObject.renderer.sharedMaterial.mainTexture = m_texture1;
		}
	}
	
	/// <summary>
	/// Non-toggle buttons show the second texture while held, while toggle buttons keep their
	/// texture and only record the press.
	/// </summary>
	public void TouchDown() 
	{
        m_bPressed  = true;

		if (!m_isToggle)
		{
			if (m_texture2)
			{
				gameObject.renderer.sharedMaterial.mainTexture = m_texture2;
			}
		}
    }

    public void TouchUp()
    {
		if (!m_isToggle)
		{
			if (m_texture1)
			{
				gameObject.renderer.sharedMaterial.mainTexture = m_texture1;
			}
		}
		else if (m_isToggle && m_bPressed)
		{
		}

        m_bPressed  = false;
	}

	/// <summary>
	/// State 1 shows the first texture and any other value the second, whether or not the button is
	/// a toggle.
	/// </summary>
	public void SetState(int state) 
	{
		m_state = state;

        if (m_state == 1)
        {
                gameObject.renderer.sharedMaterial.mainTexture = m_texture1;
        }
		else 
        {
				gameObject.renderer.sharedMaterial.mainTexture = m_texture2;
		}
    }
}
