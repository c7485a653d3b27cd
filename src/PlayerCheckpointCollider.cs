/*
 * Turns trigger entries into tagged checkpoint volumes into numbered checkpoint events, which go
 * to the scene's GameController together with the assigned plane.
 */
using UnityEngine;


public class PlayerCheckpointCollider : MonoBehaviour 
{	
	/// <summary>
	/// The plane passed with every event; it is set in the inspector and need not be this object.
	/// </summary>
	public GameObject m_plane;

	void OnTriggerEnter( Collider other )
	{
		// Codes run 1 to 6 in this order: two yellow checkpoints, entry, end, die and outside
		// points; other tags are ignored.
		if (other.tag == "CheckpointYellow1") {
			// The controller is found by tag on every entry, so the scene needs an object tagged
			// GameController that carries that component.
			GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController>().EnteredCheckPoint(1, m_plane);
		}else if (other.tag == "CheckpointYellow2") {
			GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController>().EnteredCheckPoint(2, m_plane);
		} else if (other.tag == "EntryPoint") {
			GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController>().EnteredCheckPoint(3, m_plane);
		} else if (other.tag == "EndPoint") {
			GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController>().EnteredCheckPoint(4, m_plane);
		} else if (other.tag == "DiePoint") {
			GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController>().EnteredCheckPoint(5, m_plane);
		}else if (other.tag == "OutsidePoint") {
			GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController>().EnteredCheckPoint(6, m_plane);
		}
	}
}
