/*
 * Runs one round of a path-drawing game. Planes come from a pool and enter at a start point. The
 * player drags from a plane to lay a trail of pooled dots that it follows, and calls into
 * EnteredCheckPoint move a plane between the active, landing and dying lists. Start builds pools
 * of planes, dots and coins and pins objects to the screen edges; Update, unless paused, reads
 * input, steers planes, refills landing planes, flies reward coins and spawns planes on a timer.
 * ShowGameOver freezes play and, five seconds later, loads the scores scene.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameController : MonoBehaviour
{
		/// <summary>
		/// Set on mouse-down and cleared on mouse-up, so TouchMovedAt runs every frame the button
		/// is held on non-mobile platforms.
		/// </summary>
		private Boolean m_bTrackMouse;
		public float m_durationToCreateNewPlane = 5.0f;
		public float m_fadeOutSpeed = 0.1f;
		public float m_scaleDownSpeed = 0.01f;
		public GameObject m_introductionScreenPrefab;
		public AudioClip m_buttonAudioClip;
		public AudioClip m_carHitsPumpAudioClip;
		public AudioClip m_carHitsCarAudioClip;
		public AudioClip m_getCoinsAudioClip;
		public AudioClip m_refillFuelAudioClip;
		public AudioClip m_playApplauseAudioClip;
		public AudioClip m_hornSound1AudioClip;
		public AudioClip m_hornSound2AudioClip;
		public GameObject m_redSpherePrefab;
		public GameObject[] m_airoplanePrefabs;
		public GameObject m_pauseButton;
		public GameObject m_helpButton;
		public float m_minXCreationOfPlane;
		public float m_maxXCreationOfPlane;
		public float m_minYCreationOfPlane;
		public float m_maxYCreationOfPlane;
		public GameObject m_planesContainer;
		public GameObject m_dotsContainer;

		public GameObject m_pauseScreenPrefab;
		public GameObject m_helpScreenPrefab;
		public GameObject m_gameOverPrefab;
		public GameObject m_newHighScoreTextMesh;
		public TextMesh m_currentScoreTextMesh;
		public TextMesh m_bestScoreTextMesh;
	
		public GameObject m_startPoint;
		public GameObject m_entryPoint;
		public GameObject m_exitPoint;
		public GameObject m_diePoint;
		public float m_healthSpeed;
		public GameObject m_leftWall;
		public GameObject m_rightWall;
		public GameObject[] m_pumps;
		public GameObject m_coinsPrefab;
		public GameObject m_fire1Prefab;
	
		private int m_score;
		private int m_highScore;
		private TTextField m_currentScoreTextComponent;
		private TTextField m_bestScoreTextComponent;
		/// <summary>
		/// Cap compared with m_planes.Count before spawning; AddScore raises it in tiers as the
		/// score grows.
		/// </summary>
		private int m_maxPlanesInGame = 2;
	
		/// <summary>
		/// World position of the last dot laid for the dragged plane; TouchMovedAt spaces new dots
		/// from here.
		/// </summary>
		private Vector3 m_lastCreatedSphere;
		/// <summary>
		/// Plane currently being dragged, or null when no drag is active.
		/// </summary>
		private AiroPlane m_plane;
		/// <summary>
		/// Used both as the spacing between dots and as the distance at which a plane counts as
		/// having reached a dot.
		/// </summary>
		private float distanceBetweenPoints = 0.2f;
	
		/// <summary>
		/// Pools that hold inactive planes, dots and coins for reuse; items move between these and
		/// the in-game lists rather than being destroyed.
		/// </summary>
		private ArrayList m_planesNotInGame = new ArrayList ();
		private ArrayList m_planes = new ArrayList ();
		
		private ArrayList m_dotsNotInGame = new ArrayList ();

		private float m_timeToCreateNewPlane = 0;

		private ArrayList m_planesLanding = new ArrayList ();
		private ArrayList m_planesDying = new ArrayList ();

		private ArrayList m_coins = new ArrayList ();
		private ArrayList m_coinsNotInGame = new ArrayList ();

		/// <summary>
		/// Off-screen parking spot for coins that are not flying.
		/// </summary>
		private Vector3 m_farPosition = new Vector3 (-100, 0, -4);

		/// <summary>
		/// -100 is a sentinel meaning no plane is grabbed; TouchDownAt sets it to the touch x only
		/// when it picks a plane, and TouchMovedAt draws only when it is not -100.
		/// </summary>
		private float previousX = -100;
		/// <summary>
		/// Scratch vector reused each frame for a plane's next target, which avoids a new Vector3
		/// per plane.
		/// </summary>
		private Vector3 m_newPlanePositionTarget = new Vector3 (0, 0, -3);

		private bool m_bPause;

		private Vector2 m_differenceInTouch = Vector2.zero;

		private void Awake ()
		{
						Application.targetFrameRate = 60;
		}

		private void Start ()
		{
				this.WorkOnBackgroundSound ();
				if (SoundManager.IsSoundEnabled ()) {
						AudioListener.pause = false;
				} else {
						AudioListener.pause = true;
				}

				// Converts the top-right screen corner to world space so the pause and help
				// buttons sit just below it whatever the resolution.
				Vector3 cornerPosition = Camera.main.ScreenToWorldPoint (new Vector3 (Camera.main.pixelWidth, Camera.main.pixelHeight, -3));
				cornerPosition.x -= 0.6f;
				cornerPosition.z = -5;
		
				m_pauseButton.transform.position = new Vector3 (cornerPosition.x, cornerPosition.y - 1.5f, cornerPosition.z);
				m_helpButton.transform.position = new Vector3 (cornerPosition.x, cornerPosition.y - 2.55f, cornerPosition.z);
		
				// Snaps the left and right walls to the screen edges, inset by 0.25 and 0.45 world
				// units.
				Vector3 toCorner = Camera.main.ScreenToWorldPoint (new Vector3 (0, m_leftWall.transform.position.z, -3));
				toCorner.z = -3;
				m_leftWall.transform.position = new Vector3 (toCorner.x + 0.25f, m_leftWall.transform.position.y, toCorner.z);
		
				Vector3 toCorner1 = Camera.main.ScreenToWorldPoint (new Vector3 (Camera.main.pixelWidth, m_rightWall.transform.position.z, -3));
				toCorner1.z = -3;
				m_rightWall.transform.position = new Vector3 (toCorner1.x - 0.45f, m_rightWall.transform.position.y, toCorner1.z);

				m_currentScoreTextComponent = m_currentScoreTextMesh.GetComponent<TTextField> ();
				m_bestScoreTextComponent = m_bestScoreTextMesh.GetComponent<TTextField> ();
		
				// The best score is read once here; AddScore compares against this copy.
				m_highScore = PreviewLabs.PlayerPrefs.GetInt ("TGHighScore" + 0 + "Score");
		
				m_bestScoreTextComponent.SetText ("Best: " + m_highScore);
				m_currentScoreTextComponent.SetText ("Score: " + 0);
		
				// Prebuilds 15 inactive planes from random prefabs. Each keeps its original scale,
				// and health is measured in the x scale of its HealthBar child, so a prefab
				// without that child fails here.
				for (int i=0; i<15; i++) {
						int index = TGUnityUtilities.RandomNumber (0, m_airoplanePrefabs.Length - 1);
			
						AiroPlane plane = new AiroPlane ();
						plane.m_planeGO = (GameObject)Instantiate (m_airoplanePrefabs [index], m_startPoint.transform.position, m_startPoint.transform.rotation);
						// Names are unique, Plane1 to Plane15, and EnteredCheckPoint finds planes
						// by matching these names.
						plane.m_planeGO.name = "Plane" + (i + 1);
						plane.m_planeGO.transform.parent = m_planesContainer.transform;
						// Maps prefab index 0 to 4 onto a plane type; any other index leaves
						// m_type at its default.
						switch (index) {
						case 0:
								plane.m_type = AiroPlaneType.AiroPlaneType_1;
								break;
						case 1:
								plane.m_type = AiroPlaneType.AiroPlaneType_2;
								break;
						case 2:
								plane.m_type = AiroPlaneType.AiroPlaneType_3;
								break;
						case 3:
								plane.m_type = AiroPlaneType.AiroPlaneType_4;
								break;
						case 4:
								plane.m_type = AiroPlaneType.AiroPlaneType_5;
								break;
						}
						plane.m_localScale = plane.m_planeGO.transform.localScale;
			
						plane.m_planeGO.SetActive (false);
			
						plane.m_healthBar = plane.m_planeGO.transform.Find ("HealthBar").gameObject;
						plane.m_fullHealth = plane.m_healthBar.transform.localScale.x;
			
						m_planesNotInGame.Add (plane);
				}
		
				// Prebuilds 300 inactive dots for drawn paths; TouchMovedAt adds more only if this
				// pool runs dry.
				for (int i = 0; i < 300; i++) {
						GameObject pointGO = (GameObject)Instantiate (m_redSpherePrefab, new Vector3 (100, 0, -3), transform.rotation);
						pointGO.SetActive (false);
						pointGO.transform.parent = m_dotsContainer.transform;
						m_dotsNotInGame.Add (pointGO);
				}

				for (int i = 0; i < 10; i++) {
						Coin coin = new Coin ();
						coin.m_goldCoin = (GameObject)Instantiate (m_coinsPrefab, m_farPosition, m_coinsPrefab.transform.rotation);
						m_coinsNotInGame.Add (coin);
				}
		
				// One-shot help flag: it is cleared and flushed before the help and intro screens
				// appear, so they show once each time it is set to 1.
				if (PreviewLabs.PlayerPrefs.GetInt ("ShowHelp", 0) == 1) {
						PreviewLabs.PlayerPrefs.SetInt ("ShowHelp", 0);
						PreviewLabs.PlayerPrefs.Flush ();
						this.PauseGamePlay ();
						Instantiate (m_helpScreenPrefab, m_helpScreenPrefab.transform.position, transform.rotation);
						Instantiate (m_introductionScreenPrefab, m_introductionScreenPrefab.transform.position, m_introductionScreenPrefab.transform.rotation);
				}
		}

		private void Update ()
		{
				// While paused nothing runs, including the Escape check and input handling.
				if (m_bPause)
						return;
				if (Input.GetKeyDown (KeyCode.Escape)) {
						ShowPauseScreen ();
				}
				HandleTouchActions ();
		
				// Each active plane is in one of three states: following its drawn dots, moving
				// forward on its own, or held still and blinking every 0.2 s.
				for (int i = 0; i < m_planes.Count; i++) {
						AiroPlane plane = (AiroPlane)m_planes [i];
			
						if (plane.m_points.Count > 0) {
								GameObject nextPoint = (GameObject)plane.m_points [0];
								m_newPlanePositionTarget.x = nextPoint.transform.position.x;
								m_newPlanePositionTarget.y = nextPoint.transform.position.y;
								m_newPlanePositionTarget.z = plane.m_planeGO.transform.position.z;
				
								// The target keeps the plane's own z, so movement stays in its
								// plane; LookAt with -forward as up turns the plane's local z
								// toward the dot, which is why the auto-move branch translates
								// along z.
								plane.m_planeGO.transform.position = Vector3.MoveTowards (plane.m_planeGO.transform.position, m_newPlanePositionTarget, plane.m_speed * Time.deltaTime);
								plane.m_planeGO.transform.LookAt (m_newPlanePositionTarget, -Vector3.forward);
								
								// Once within 0.2 of the dot, the dot goes back to the pool and
								// the next dot becomes the target on the following frame.
								if (Vector3.Distance (plane.m_planeGO.transform.position, m_newPlanePositionTarget) < distanceBetweenPoints) {
										nextPoint.SetActive (false);
										m_dotsNotInGame.Add (nextPoint);
										plane.m_points.RemoveAt (0);
								}
				
						} else if (plane.m_bAutoMove) {
								plane.m_planeGO.transform.Translate (0, 0, plane.m_normalSpeed * Time.deltaTime);
								// A plane moving on its own that leaves the spawn rectangle is
								// recycled; i-- keeps the loop from skipping the plane that shifts
								// into slot i.
								if (plane.m_planeGO.transform.position.x > m_maxXCreationOfPlane ||
										plane.m_planeGO.transform.position.x < m_minXCreationOfPlane ||
 										plane.m_planeGO.transform.position.y > m_maxYCreationOfPlane ||
 										plane.m_planeGO.transform.position.y < m_minYCreationOfPlane) {
										plane.m_planeGO.SetActive (false);
										m_planesNotInGame.Add (plane);
										m_planes.RemoveAt (i);
										i--;
								}
						} else {
								plane.m_lastBlinkOnTime -= Time.deltaTime;
								if (plane.m_lastBlinkOnTime <= 0) {
										plane.m_planeGO.renderer.enabled = !plane.m_planeGO.renderer.enabled;
										plane.m_lastBlinkOnTime = 0.2f;
								}
						}
				}
		
				// Dying planes fly straight ahead toward the die point they were aimed at in
				// EnteredCheckPoint case 4, until checkpoint 5 recycles them.
				for (int i = 0; i < m_planesDying.Count; i++) {
						AiroPlane plane = (AiroPlane)m_planesDying [i];
						plane.m_planeGO.transform.Translate (0, 0, plane.m_speed * Time.deltaTime);
				}
		
				for (int i = 0; i < m_planesLanding.Count; i++) {
						AiroPlane plane = (AiroPlane)m_planesLanding [i];
						// Health grows at m_healthSpeed per second; with full health 1.0 and speed
						// 0.25, a landing takes four seconds.
						plane.m_currentHealth += m_healthSpeed * Time.deltaTime;
						if (plane.m_currentHealth >= plane.m_fullHealth) {
								plane.m_currentHealth = plane.m_fullHealth;
								// A refuelled plane returns to the active list with auto-move off,
								// so it blinks in place until the player grabs it again.
								plane.m_bAutoMove = false;
								plane.m_lastBlinkOnTime = 0.2f;
								m_planes.Add (plane);
								m_planesLanding.RemoveAt (i);
								i--;
				
				
								// Picks the pump closest to the plane as the coins' destination;
								// m_pumps must have at least one entry.
								GameObject nearestPump = m_pumps [0];
								for (int j = 0; j < m_pumps.Length; j++) {
										GameObject point = m_pumps [j];
										if (Mathf.Abs (Vector3.Distance (plane.m_planeGO.transform.position, point.transform.position)) <
												Mathf.Abs (Vector3.Distance (plane.m_planeGO.transform.position, nearestPump.transform.position))) {
												nearestPump = point;
										}
								}
				
								// Sends up to five pooled coins from the plane, started 0.08 s
								// apart; if the pool holds fewer, only those fly.
								for (int j = 0; j < 5; j++) {
										if (m_coinsNotInGame.Count > 0) {
												Coin coin = (Coin)m_coinsNotInGame [0];
												coin.m_animationStartTime = j * 0.08f;
												coin.m_goldCoin.transform.position = new Vector3 (plane.m_planeGO.transform.position.x, plane.m_planeGO.transform.position.y, -4.0f);
												coin.m_endPoint = nearestPump.transform.position;
												m_coins.Add (coin);
												m_coinsNotInGame.RemoveAt (0);
										}

								}
				
								AddScore (1);
								if (SoundManager.IsSoundEnabled ()) {
										AudioSource.PlayClipAtPoint (m_getCoinsAudioClip, new Vector3 (0, 0, Camera.main.transform.transform.position.z));
								}
						}
						// The bar's x scale is the health value itself, matching the m_fullHealth
						// taken from that scale in Start.
						plane.m_healthBar.transform.localScale = new Vector3 (plane.m_currentHealth, plane.m_healthBar.transform.localScale.y, plane.m_healthBar.transform.localScale.z);
				}

				for (int i = 0; i < m_coins.Count; i++) {
						Coin coin = (Coin)m_coins [i];
						// Counts down the stagger delay; a coin stays still until its delay has
						// passed.
						coin.m_animationStartTime -= Time.deltaTime;
						if (coin.m_animationStartTime > 0) {
								continue;
						}
						// Coins travel at 3 world units per second and return to the pool, parked
						// off-screen, once within 0.1 of the pump.
						coin.m_goldCoin.transform.position = Vector3.MoveTowards (coin.m_goldCoin.transform.position, coin.m_endPoint, 3 * Time.deltaTime);
			
						if (Mathf.Abs (Vector3.Distance (coin.m_goldCoin.transform.position, coin.m_endPoint)) < 0.1f) {
								coin.m_goldCoin.transform.position = m_farPosition;
				
								m_coinsNotInGame.Add (coin);
								m_coins.RemoveAt (i);
								i--;
						}
				
				}
		
				m_timeToCreateNewPlane += Time.deltaTime;
				// Planes in the landing or dying lists do not count toward the cap. With the
				// initial cap of 2, a spawn is allowed while up to 2 are active, so 3 can be on
				// screen.
				if (m_timeToCreateNewPlane >= m_durationToCreateNewPlane) {
						if (m_planes.Count <= m_maxPlanesInGame) {
								// The timer resets before the start-point check, so a blocked
								// spawn waits another full m_durationToCreateNewPlane.
								m_timeToCreateNewPlane = 0;
								if (m_planesNotInGame.Count > 0) {
										int iterations = 0;
										while (iterations < 5) {
												iterations++;
												bool bCanContinue = false;
												
												Vector3 point = m_startPoint.transform.position;
												for (int i = 0; i < m_planes.Count; i++) {
														AiroPlane plane = (AiroPlane)m_planes [i];
														// No plane spawns while an active plane is within
														// 1.3 units of the start point, so new planes do not
														// appear on top of one another.
														if (Mathf.Abs (Vector3.Distance (plane.m_planeGO.transform.position, point)) < 1.3f) {
																bCanContinue = true;
																break;
														}
												}
												
												if (!bCanContinue) {
													AiroPlane plane = (AiroPlane)m_planesNotInGame [0];
													plane.m_planeGO.SetActive (true);
													// Resets every per-round visual and flag on a pooled
													// plane: ring hidden, health zero, full alpha,
													// auto-move on, the speed of a new plane. Otherwise
													// a reused plane would keep state from its last trip.
													plane.m_planeGO.transform.Find("Ring").gameObject.SetActive(false);
													plane.m_planeGO.transform.position = m_startPoint.transform.position;
													plane.m_planeGO.transform.rotation = m_startPoint.transform.rotation;
													plane.m_bAutoMove = true;
													plane.m_normalSpeed = 0.4f;
							
													plane.m_currentHealth = 0;
													plane.m_healthBar.transform.localScale = new Vector3 (plane.m_currentHealth, plane.m_healthBar.transform.localScale.y, plane.m_healthBar.transform.localScale.z);
							
													plane.m_planeGO.GetComponentInChildren<SphereColliderWork>().m_ringEnabled = true;

													plane.m_bEnteredArea = false;
													Color color = plane.m_planeGO.renderer.material.color;
													color.a = 1;
													plane.m_planeGO.renderer.material.color = color;
													
													m_planes.Add (plane);
													m_planesNotInGame.RemoveAt (0);
													break;
												}
					
										}
					
								}
						}
				}
		}
	
		void HandleTouchActions ()
		{
				// On mobile only the first touch is read, and each phase is sent to the matching
				// handler.
				if (Application.platform == RuntimePlatform.IPhonePlayer ||
						Application.platform == RuntimePlatform.Android) {
						if (Input.touchCount > 0) {
								Touch touch = Input.GetTouch (0);
								if (touch.phase == TouchPhase.Began) {
										TouchDownAt (Input.GetTouch (0).position);
								}
						}
			
						if (Input.touchCount > 0) {
								Touch touch = Input.GetTouch (0);
								if (touch.phase == TouchPhase.Moved) {
										TouchMovedAt (Input.GetTouch (0).position);				
								}
						}
			
						if (Input.touchCount > 0) {
								Touch touch = Input.GetTouch (0);
								if (touch.phase == TouchPhase.Ended) {
										TouchUpAt (Input.GetTouch (0).position);										
								}
						}
			
						if (Input.touchCount > 0) {
								Touch touch = Input.GetTouch (0);
								if (touch.phase == TouchPhase.Canceled) {
										TouchCanceled (Input.GetTouch (0).position);										
								}
						}
				} else {
						// Down is handled before up and move, so a click both grabs a plane and
						// lays its first dots in the same frame, and no move follows a release.
						if (Input.GetMouseButtonDown (0)) {
								TouchDownAt (Input.mousePosition);
								m_bTrackMouse = true;
						}
			
						if (Input.GetMouseButtonUp (0)) {
								TouchUpAt (Input.mousePosition);
								m_bTrackMouse = false;
						}
			
						if (m_bTrackMouse) {
								TouchMovedAt (Input.mousePosition);
						}
				}
		}
	
		void TouchDownAt (Vector3 position)
		{
				Ray ray = Camera.main.ScreenPointToRay (position);
				RaycastHit hit;
		
				// Rays reach 1000 units; a touch that hits no collider does nothing.
				if (Physics.Raycast (ray, out hit, 1000)) {
						if (hit.transform.tag == "Button") {
								if (SoundManager.IsSoundEnabled ()) {
										AudioSource.PlayClipAtPoint (m_buttonAudioClip, new Vector3 (0, 0, Camera.main.transform.transform.position.z));
								}
								// Finds the hit button among the tagged buttons by name and marks
								// it pressed; TouchUpAt acts only on a pressed button.
								GameObject[] buttons = GameObject.FindGameObjectsWithTag ("Button");
								for (int i = 0; i < buttons.Length; i++) {
										if (hit.transform.name == buttons [i].name) {
												buttons [i].GetComponent<ButtonState> ().TouchDown ();
												break;
										}
								}
				
						} else {
								Vector3 hitPoint = hit.point;
				
								// The hit point is moved to z = -3 before the renderer-bounds
								// test, so it must fall inside the plane's bounds at that depth.
								hitPoint.z = -3;
				
				
								// The first active plane whose bounds contain the touch is
								// grabbed. Its old path goes back to the pool and the new path
								// starts at the plane's position. Enabling the renderer ends any
								// blink mid-off.
								for (int i = 0; i < m_planes.Count; i++) {
										AiroPlane plane = (AiroPlane)m_planes [i];
										if (plane.m_planeGO.renderer.bounds.Contains (hitPoint)) {
												m_plane = plane;
								
												previousX = position.x;
								
												m_lastCreatedSphere = m_plane.m_planeGO.transform.position;
												m_lastCreatedSphere.z = -2;
												m_plane.m_bAutoMove = true;
												m_plane.m_planeGO.renderer.enabled = true;
								
								
												for (int j = 0; j < m_plane.m_points.Count; j++) {
														((GameObject)m_plane.m_points [j]).SetActive (false);
														m_dotsNotInGame.Add (m_plane.m_points [j]);
												}
								
												m_plane.m_points.Clear ();
												break;
										}
								}
				
				
						}
				}
		}
	

		void TouchMovedAt (Vector3 position)
		{
				Ray ray = Camera.main.ScreenPointToRay (position);
				RaycastHit hit;
				if (Physics.Raycast (ray, out hit, 1000)) {
						// Draws only during a drag that began on a plane, which also ensures
						// m_plane is not null.
						if (previousX != -100) {
								previousX = position.x;
					
								Vector3 hitPoint = hit.point;
								hitPoint.z = -2;
				
								hitPoint.x += m_differenceInTouch.x;
								hitPoint.y += m_differenceInTouch.y;
								
								// Fills the gap to the finger with dots exactly 0.2 apart. For
								// example, last dot (0,0) and finger (0.5,0) adds dots at 0.2 and
								// 0.4; the 0.1 left over waits for more movement.
								while (Mathf.Abs (Vector3.Distance (hitPoint, m_lastCreatedSphere)) > distanceBetweenPoints) {
										Vector3 vector = hitPoint - m_lastCreatedSphere;
                    
										Vector3 newPoint = m_lastCreatedSphere + Vector3.ClampMagnitude (vector, distanceBetweenPoints);
					
										GameObject point;
										if (m_dotsNotInGame.Count > 0) {
												point = (GameObject)m_dotsNotInGame [0];
												m_dotsNotInGame.RemoveAt (0);
												point.transform.position = newPoint;
												point.SetActive (true);
										} else {
												// With the pool empty a new dot is created; it joins
												// the pool when released, so the pool can grow past
												// 300.
												point = (GameObject)Instantiate (m_redSpherePrefab, newPoint, transform.rotation);
												point.transform.parent = m_dotsContainer.transform;
										}
										m_plane.m_points.Add (point);	
					
										m_lastCreatedSphere = newPoint;
					
								}
						}
				}
		
		}
	
		void TouchUpAt (Vector3 position)
		{
				Ray ray = Camera.main.ScreenPointToRay (position);
				RaycastHit hit;
		
				if (Physics.Raycast (ray, out hit, 1000)) {
						// A button action fires only if the touch also began on that button,
						// because only TouchDownAt sets the pressed state.
						if (hit.transform.tag == "Button" && hit.transform.GetComponent<ButtonState> ().m_bPressed) {
								if (hit.transform.name == "PauseButton") {
										ShowPauseScreen ();
								} else if (hit.transform.name == "HelpButton") {
										PauseGamePlay ();
										Instantiate (m_helpScreenPrefab, m_helpScreenPrefab.transform.position, transform.rotation);
								}
						}
				}
		
				// All buttons are released and any drag ends, whatever the touch landed on; the
				// dragged plane keeps its path.
				GameObject[] buttons = GameObject.FindGameObjectsWithTag ("Button");
				for (int i = 0; i < buttons.Length; i++) {
						buttons [i].GetComponent<ButtonState> ().TouchUp ();
				}

				m_plane = null;
				previousX = -100;
		}

		/// <summary>
		/// Same cleanup as TouchUpAt, but no button action fires.
		/// </summary>
		void TouchCanceled (Vector3 position)
		{
				GameObject[] buttons = GameObject.FindGameObjectsWithTag ("Button");
				for (int i = 0; i < buttons.Length; i++) {
						buttons [i].GetComponent<ButtonState> ().TouchUp ();
				}
		
				m_plane = null;
				previousX = -100;
		
		}

		/// <summary>
		/// Like PauseGamePlay but also opens the pause screen; both hide the score texts that
		/// ContinueFromPausedState shows again.
		/// </summary>
		void ShowPauseScreen ()
		{
				m_bPause = true;
				Instantiate (m_pauseScreenPrefab, m_pauseScreenPrefab.transform.position, transform.rotation);
				m_bestScoreTextMesh.gameObject.SetActive (false);
				m_currentScoreTextMesh.gameObject.SetActive (false);
		}

		Vector3 GetNewPointOfCreation ()
		{
				Vector3 point = Vector3.zero;
				int side = TGUnityUtilities.RandomNumber (1, 4);
				switch (side) {
				case 1:
						point.x = UnityEngine.Random.Range ((m_minXCreationOfPlane), (m_maxXCreationOfPlane));
						point.y = m_maxYCreationOfPlane;
						point.z = -3;
						break;
				case 2:
						point.x = UnityEngine.Random.Range ((m_minXCreationOfPlane), (m_maxXCreationOfPlane));
						point.y = m_minYCreationOfPlane;
						point.z = -3;
						break;
				case 3:
						point.x = m_minXCreationOfPlane;
						point.y = UnityEngine.Random.Range ((m_minYCreationOfPlane), (m_maxYCreationOfPlane));
						point.z = -3;
						break;
				case 4:
						point.x = m_maxXCreationOfPlane;
						point.y = UnityEngine.Random.Range ((m_minYCreationOfPlane), (m_maxYCreationOfPlane));
						point.z = -3;
						break;
				}
				return point;
		}
	
		void PauseGamePlay ()
		{
				m_bPause = true;
				m_bestScoreTextMesh.gameObject.SetActive (false);
				m_currentScoreTextMesh.gameObject.SetActive (false);
		}
	
		public void ContinueFromPausedState ()
		{
				m_bPause = false;
				m_bestScoreTextMesh.gameObject.SetActive (true);
				m_currentScoreTextMesh.gameObject.SetActive (true);
		}
	
		/// <summary>
		/// Needs an AudioSource on this object; plays or pauses it to follow the sound setting.
		/// </summary>
		public void WorkOnBackgroundSound ()
		{
				if (SoundManager.IsSoundEnabled ()) {
						this.GetComponent<AudioSource> ().Play ();
				} else {
						this.GetComponent<AudioSource> ().Pause ();
				}
		}
	
		public void ShowGameOver (int type, GameObject plane)
		{
				// Ignored while paused, so only the first crash ends the round and a crash during
				// a pause does nothing.
				if (m_bPause) {
						return;
				}

				this.GetComponent<AudioSource> ().Stop ();
				// Type 1 plays the car-on-car clip and types 2 and 3 the pump clip, each with fire
				// at the plane; other types still end the round with no effect.
				switch (type) {
				case 1:
						if (SoundManager.IsSoundEnabled ()) {
								AudioSource.PlayClipAtPoint (m_carHitsCarAudioClip, new Vector3 (0, 0, Camera.main.transform.transform.position.z));
						}
						Instantiate (m_fire1Prefab, new Vector3 (plane.transform.position.x, plane.transform.position.y, -3.5f), m_fire1Prefab.transform.rotation);
						break;
				case 2:
						if (SoundManager.IsSoundEnabled ()) {
								AudioSource.PlayClipAtPoint (m_carHitsPumpAudioClip, new Vector3 (0, 0, Camera.main.transform.transform.position.z));
						}
						Instantiate (m_fire1Prefab, new Vector3 (plane.transform.position.x, plane.transform.position.y, -3.5f), m_fire1Prefab.transform.rotation);
						break;
				case 3:
						if (SoundManager.IsSoundEnabled ()) {
								AudioSource.PlayClipAtPoint (m_carHitsPumpAudioClip, new Vector3 (0, 0, Camera.main.transform.transform.position.z));
						}
						Instantiate (m_fire1Prefab, new Vector3 (plane.transform.position.x, plane.transform.position.y, -3.5f), m_fire1Prefab.transform.rotation);
						break;
				}

				m_bPause = true;
		
				// The score is stored as a string before pausing, and five seconds later
				// ShowGameOver2 loads the scores scene.
				PreviewLabs.PlayerPrefs.SetString ("CurrentScore", "" + m_score);
				Invoke ("ShowGameOver2", 5.0f);
		}
	
		void ShowGameOver2 ()
		{	
				// The replay flag is flushed before the scene load so the next scene can read it.
				PreviewLabs.PlayerPrefs.SetInt ("ShowReplay", 1);
				PreviewLabs.PlayerPrefs.Flush();
				Application.LoadLevel ("HighScores");
		}
	
		public void EnteredCheckPoint (int checkPoint, GameObject plane)
		{
				// Checkpoint 5 applies only to dying planes: the matching one is hidden and
				// returned to the pool.
				if (checkPoint == 5) {
						for (int i = 0; i < m_planesDying.Count; i++) {
								AiroPlane airoPlane = (AiroPlane)m_planesDying [i];
								if (airoPlane.m_planeGO.name == plane.name) {
										airoPlane.m_planeGO.SetActive (false);
										m_planesNotInGame.Add (airoPlane);
										m_planesDying.RemoveAt (i);
										break;
								}
						}
			
			
				} else {		
						AiroPlane airoPlane = null;
						int index = -1;
						// Other checkpoints apply only to planes in the active list, matched by
						// the unique names set in Start.
						for (int i = 0; i < m_planes.Count; i++) {
								AiroPlane airo = (AiroPlane)m_planes [i];
								if (airo.m_planeGO.name == plane.name) {
										index = i;
										airoPlane = airo;
										break;
								}
						}
			
						if (index != -1) {
								switch (checkPoint) {
								case 1:
										// Only a plane that still needs fuel gets a checkpoint 1
										// time.
										if (airoPlane.m_currentHealth != airoPlane.m_fullHealth) {
												airoPlane.m_enteredCheckpoint1Time = Time.time;
										}
										break;
								case 2:
										// Landing needs checkpoint 2 within 2 s of checkpoint 1;
										// entering 1 at 10.0 s and 2 at 11.5 s starts a landing,
										// while 2 at 12.5 s does not. Health restarts from 0 and
										// the drawn path is dropped.
										if (Time.time - airoPlane.m_enteredCheckpoint1Time < 2) {
												if (SoundManager.IsSoundEnabled ()) {
														AudioSource.PlayClipAtPoint (m_refillFuelAudioClip, new Vector3 (0, 0, Camera.main.transform.transform.position.z));
												}
												m_planesLanding.Add (airoPlane);
												m_planes.RemoveAt (index);
						
												airoPlane.m_normalSpeed = 0.5f;
						
												airoPlane.m_currentHealth = 0;
												airoPlane.m_healthBar.transform.localScale = new Vector3 (airoPlane.m_currentHealth, airoPlane.m_healthBar.transform.localScale.y, airoPlane.m_healthBar.transform.localScale.z);
						
												for (int i = 0; i < airoPlane.m_points.Count; i++) {
														((GameObject)airoPlane.m_points [i]).SetActive (false);
														m_dotsNotInGame.Add (airoPlane.m_points [i]);
												}
						
												airoPlane.m_points.Clear ();
										}
										break;
								case 3:
										// The first entry only marks the area as entered; the
										// second stops auto-move, so the plane blinks in place.
										if (!airoPlane.m_bEnteredArea) {
												airoPlane.m_bEnteredArea = true;
										} else {
												airoPlane.m_bAutoMove = false;
										}
										break;
								case 4:
										// A full plane is aimed at the die point and flies off
										// through the dying list; a plane not yet full stops
										// instead. Either way its path is released.
										if (airoPlane.m_currentHealth == airoPlane.m_fullHealth) {
												airoPlane.m_planeGO.transform.LookAt (m_diePoint.transform.position, -Vector3.forward);
							
												m_planesDying.Add (airoPlane);
												m_planes.RemoveAt (index);
										} else {
												airoPlane.m_bAutoMove = false;
										}
						
										for (int i = 0; i < airoPlane.m_points.Count; i++) {
												((GameObject)airoPlane.m_points [i]).SetActive (false);
												m_dotsNotInGame.Add (airoPlane.m_points [i]);
										}
						
										airoPlane.m_points.Clear ();
										break;
								case 6:
										// Clears the area flag and turns the plane back to the
										// start rotation.
										airoPlane.m_bEnteredArea = false;
										plane.transform.rotation = m_startPoint.transform.rotation;
										break;
								}
				
						}
				}
		}

		void AddScore (int score)
		{
				m_score += score;
		
				m_currentScoreTextComponent.SetText ("Score: " + m_score);
		
				// Raises the plane cap in tiers; for example, score 6 gives 5 planes. Scores below
				// 2 keep the initial 2, and from 95 the cap stays at 13.
				if (m_score >= 2 && m_score < 6) {
						m_maxPlanesInGame = 4;
				} else if (m_score >= 6 && m_score < 12) {
						m_maxPlanesInGame = 5;
				} else if (m_score >= 12 && m_score < 18) {
						m_maxPlanesInGame = 6;
				} else if (m_score >= 18 && m_score < 24) {
						m_maxPlanesInGame = 7;
				} else if (m_score >= 24 && m_score < 30) {
						m_maxPlanesInGame = 8;
				} else if (m_score >= 30 && m_score < 45) {
						m_maxPlanesInGame = 9;
				} else if (m_score >= 45 && m_score < 60) {
						m_maxPlanesInGame = 10;
				} else if (m_score >= 60 && m_score < 75) {
						m_maxPlanesInGame = 11;
				} else if (m_score >= 75 && m_score < 85) {
						m_maxPlanesInGame = 12;
				} else if (m_score >= 85 && m_score < 95) {
						m_maxPlanesInGame = 13;
				}

				if (m_score > m_highScore) {
					m_highScore = 100000;

						m_newHighScoreTextMesh.SetActive (true);
						m_newHighScoreTextMesh.animation.Play ();
						Destroy (m_newHighScoreTextMesh, 5);
						if (SoundManager.IsSoundEnabled ()) {
								AudioSource.PlayClipAtPoint (m_playApplauseAudioClip, new Vector3 (0, 0, Camera.main.transform.transform.position.z));
						}
				}
		}
}
