/*
 * Runs a scripted single-player tutorial inside an offline Photon room. Start closes menus,
 * switches to offline mode and creates a closed one-player room, and Photon's OnJoinedRoom
 * callback then spawns the local player and starts TutorialLoop as a Job. The loop moves from
 * stage to stage by polling every frame: prompts being deactivated, a waypoint, hologram targets,
 * the special-attack flag set by SpecialPressed, and an AI opponent. The static inTutorial flag is
 * true from Awake until OnDestroy. Quit stops the job, leaves the room, destroys players and loads
 * the Empty scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class TutorialManager : Photon.PunBehaviour
{
	/// <summary>
	/// prompt1 to prompt5 are shown in order; the loop never hides them itself, it only waits until
	/// something else deactivates each one.
	/// </summary>
	[SerializeField] private GameObject prompt1;
	[SerializeField] private GameObject prompt2;
	[SerializeField] private GameObject prompt3;
	[SerializeField] private GameObject prompt4;
	[SerializeField] private GameObject prompt5;
	[SerializeField] private Text tipText;
	[SerializeField] private GameObject spButton;
	[SerializeField] private GameObject spButtonBg;
	[SerializeField] private GameObject waypoint1;
    [SerializeField] private LineRenderer pathRenderer;
    [SerializeField] private Canvas canvas;
	[SerializeField] private GameObject hologramEnemyPrefab;
	[SerializeField] private Transform hologramSpawn1;
	[SerializeField] private Transform hologramSpawn2;
	[SerializeField] private Transform hologramSpawn3;
	
	public static bool inTutorial;

    /// <summary>
    /// Null until the room is joined; kept so Quit can stop the loop.
    /// </summary>
    private Job tutorialJob;

    /// <summary>
    /// Set only by SpecialPressed; the loop waits on it at the special-attack stage.
    /// </summary>
    private bool specialPressed;
    private float tutorialStartTime;

    /// <summary>
    /// Set only when the loop reaches its end, together with the hasDoneTutorial2 PlayerPrefs key.
    /// </summary>
    public static bool hasDoneTutorial = false;

	void Awake(){
		inTutorial = true;
	}

    void Start()
    {
        //Make sure all others menus are closed (fix bug where we were starting in game menu)
        MenusManager.Instance().CloseAllMenus();

        NetworkManagerTorrinex.Instance().EnterOfflineMode();
        // The room is closed, hidden and capped at one player, so nobody else can join it; joining
        // it fires OnJoinedRoom, which starts the tutorial.
        RoomOptions options = new RoomOptions();
        options.isOpen = false;
        options.isVisible = false;
        options.maxPlayers = 1;
        PhotonNetwork.CreateRoom("Tutorial", options, TypedLobby.Default);


		InputManager.Instance().Reset ();
        // Needs an object tagged UICamera with a Camera on it or a child; otherwise this line
        // throws and the canvas is left unassigned.
        Camera uiCam = GameObject.FindGameObjectWithTag("UICamera").GetComponentInChildren<Camera>();

        canvas.worldCamera = uiCam;

        // Baseline for the elapsed seconds sent with the finishedTutorial and quitTutorial events.
        tutorialStartTime = Time.time;
    }

	void OnDestroy(){
		inTutorial = false;
	}
	
	// Update is called once per frame
	void Update(){
	}

    public override void OnJoinedRoom()
    {
        // The player must exist before the loop starts, because the loop reads
        // NetworkedPlayer.myPlayer.
        NetworkedPlayer.Create();
        tutorialJob = new Job(TutorialLoop(), true);
    }

    private IEnumerator TutorialLoop()
    {
        prompt1.SetActive(true);
        while (prompt1.activeSelf)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(.5f);
        tipText.text = "Move to waypoint";
        // The path is computed from the player's position, so the loop waits until the freshly
        // created player is alive.
        while (!NetworkedPlayer.myPlayer.isAlive)
        {
            yield return new WaitForEndOfFrame();
        }
        waypoint1.SetActive(true);

        NavMeshPath path = new NavMeshPath();
        // An area mask of -1 lets the path use every NavMesh area; each corner is lifted one unit
        // so the line is drawn above the floor.
        NavMesh.CalculatePath(NetworkedPlayer.myPlayer.transform.position, waypoint1.transform.position, -1, path);
        pathRenderer.SetVertexCount(path.corners.Length);
        for (int i = 0; i < path.corners.Length; i++)
        {
            pathRenderer.SetPosition(i, path.corners[i] + Vector3.up);
        }
        pathRenderer.enabled = true;

        Vector3 lastPathStart = NetworkedPlayer.myPlayer.transform.position;
        while (waypoint1.activeSelf)
        {
            yield return new WaitForEndOfFrame();
            // The squared distance is compared with 1, so the path is only recomputed once the
            // player has moved more than one unit; moving 0.8 units gives 0.64 and keeps the old
            // line.
            if (Vector3.SqrMagnitude(NetworkedPlayer.myPlayer.transform.position - lastPathStart) > 1f)
            {
                NavMesh.CalculatePath(NetworkedPlayer.myPlayer.transform.position, waypoint1.transform.position, -1, path);
                pathRenderer.SetVertexCount(path.corners.Length);
                for (int i = 0; i < path.corners.Length; i++)
                {
                    pathRenderer.SetPosition(i, path.corners[i] + Vector3.up);
                }
                lastPathStart = NetworkedPlayer.myPlayer.transform.position;
            }
        }
        // Setting zero vertices clears the old path, so the line does not show again if the
        // renderer is re-enabled.
        pathRenderer.SetVertexCount(0);
        pathRenderer.enabled = false;

        tipText.text = string.Empty;
        yield return new WaitForSeconds(.1f);
        prompt2.SetActive(true);

        while (prompt2.activeSelf)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(.5f);
        tipText.text = "Shoot the practice enemies";

		GameObject holo1 = Instantiate(hologramEnemyPrefab, hologramSpawn1.position, hologramSpawn1.rotation) as GameObject;
		GameObject holo2 = Instantiate(hologramEnemyPrefab, hologramSpawn2.position, hologramSpawn2.rotation) as GameObject;
		GameObject holo3 = Instantiate(hologramEnemyPrefab, hologramSpawn3.position, hologramSpawn3.rotation) as GameObject;

        // The stage continues only when all three holograms are inactive.
        while (holo1.activeSelf || holo2.activeSelf || holo3.activeSelf)
        {
            yield return new WaitForEndOfFrame();
        }

        tipText.text = string.Empty;
        yield return new WaitForSeconds(1f);
        prompt3.SetActive(true);

        while (prompt3.activeSelf)
        {
            yield return new WaitForEndOfFrame();
        }

        spButton.SetActive(true);
        spButtonBg.SetActive(true);
        tipText.text = "Press special attack";
        while (!specialPressed)
        {
            yield return new WaitForEndOfFrame();
        }

        tipText.text = string.Empty;
        yield return new WaitForSeconds(1f);
        prompt4.SetActive(true);

        while (prompt4.activeSelf)
        {
            yield return new WaitForEndOfFrame();
        }

		AIPlayer aiPlayer = AIPlayer.Create() as AIPlayer;

		// Waits for the AI to spawn before showing the tip, and then waits again until it is dead.
		while (!aiPlayer.isAlive) {
			yield return new WaitForEndOfFrame ();
		}
		
		tipText.text = "Defeat enemy AI";

		while (aiPlayer.isAlive) {
			yield return new WaitForEndOfFrame ();
		}

        tipText.text = string.Empty;

        SoundManager.PlaySound2D(GameSound.Gameplay_MatchEnd, 1f);

        yield return new WaitForSeconds(2f);

        hasDoneTutorial = true;
        PlayerPrefs.SetInt("hasDoneTutorial2", 1);

        Analytics.CustomEvent("finishedTutorial", new Dictionary<string, object>{
            {"time", (Time.time - tutorialStartTime) }
        });

        prompt5.SetActive(true);

        while (prompt5.activeSelf)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// The job is killed first so the loop stops touching prompts and players that are about to be
    /// destroyed.
    /// </summary>
    public void Quit()
    {
        if (tutorialJob != null)
        {
            tutorialJob.Kill();
        }

        MenusManager.Instance().OpenMenu(MenuType.START);

        PhotonNetwork.LeaveRoom();

        foreach (NetworkedPlayer player in FindObjectsOfType<NetworkedPlayer>())
        {
            Destroy(player.gameObject);
        }

        Analytics.CustomEvent("quitTutorial", new Dictionary<string, object>{
            {"time", (Time.time - tutorialStartTime) }
        });

        Application.LoadLevel("Empty");
    }

    public void SpecialPressed()
    {
        // Repeated calls change nothing; the flag is never reset.
        specialPressed = true;
    }
}
