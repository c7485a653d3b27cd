/*
 * When this trigger touches another player, a petrol pump collider or a wall, it reports game over
 * to the GameController with cause code 1, 2 or 3 and the assigned plane.
 */
using UnityEngine;


public class PlayerCollider : MonoBehaviour 
{

	public GameObject m_plane;

	void OnTriggerEnter( Collider other )
	{
		if (other.tag == "Player") {
			GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController>().ShowGameOver(1, m_plane);
		}
		else if (other.tag == "PetrolPumpCollider") {
			GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController>().ShowGameOver(2, m_plane);	
		}
		else if (other.tag == "Wall") {
			GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController>().ShowGameOver(3, m_plane);
		}
	}
}
