/*
 * Keeps a main text mesh and four shadow copies showing the same string; SetText updates all five
 * together.
 */
using UnityEngine;


public class TTextField : MonoBehaviour 
{
	
	public TextMesh m_main;

	public TextMesh m_shadow1;
	public TextMesh m_shadow2;
	public TextMesh m_shadow3;
	public TextMesh m_shadow4;


	public void SetText ( string text )
	{
		m_main.text = text;
			
		m_shadow1.text = text;
		m_shadow2.text = text;
		m_shadow3.text = text;
		m_shadow4.text = text;
	}
}
