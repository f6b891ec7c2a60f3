/*
 * Drives the worm. WASD presses go into a queue, and a coroutine takes one direction at a time and
 * calls Move. Move raycasts for Body or Wall colliders and, if the way is clear, starts
 * MoveWormBody, which slides every segment from its local position to its stored nextPos. After
 * each step UpdateWormNextPos points each body part at the segment ahead, so the body follows the
 * head. LevelManager calls ResetPosition, AddBodyPart and IncrementBodyLength between rounds,
 * while LoseALife, DeathTrigger and ResetScene route lives and game over through UIManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Counts the head as a segment. Start raises it to 2 after adding the first body part, and
    /// ResetPosition rebuilds bodyLength - 1 body parts from it.
    /// </summary>
    private int bodyLength = 1;
    private bool isMoving = false;
    public float moveDuration = 0.2f;
    /// <summary>
    /// Time spent in the current step. ProcessMovementQueue stops waiting once this passes twice
    /// moveDuration.
    /// </summary>
    private float elapsedTime = 0f;
    /// <summary>
    /// Reach in world units of the blocking raycasts cast from the head.
    /// </summary>
    public float see = 1f;
    public int lives = 3;

    private enum Directions { UP, DOWN, LEFT, RIGHT }
    public List<GameObject> wormSegments = new List<GameObject>();
    private Queue<Directions> movementQueue = new Queue<Directions>();
    private Coroutine moveRoutine;

    public bool gotTheBurger = false;

    public GameObject bodyPartPrefab;
    public GameObject head;
    public GameObject player;
    public Transform cameraTransform;
    public Transform targetObject;
    public AudioClip hurtSound;
    public UIManager uiManager;
    public LevelManager levelManager;
    /// <summary>
    /// LevelManager reads this for path length and slide time, and UIManager reads it for the
    /// score.
    /// </summary>
    public int BodyLength { get { return bodyLength; } private set { bodyLength += value; } }

    /// <summary>
    /// The head goes in first so wormSegments[0] is the head, which Move, MoveWormBody and
    /// UpdateWormNextPos depend on. One body part plus the increment gives a starting length of 2.
    /// </summary>
    private void Start()
    {
        wormSegments.Add(head);
        AddBodyPart();
        bodyLength++;
    }

    private void Update()
    {
        GetKeyInputs();
        AdjustCamera();

    }

    private void GetKeyInputs()
    {
        if (Input.GetKeyDown(KeyCode.W))
        {
            EnqueueMovement(Directions.UP);

        }

        if (Input.GetKeyDown(KeyCode.A))
        {

            EnqueueMovement(Directions.LEFT);
        }

        if (Input.GetKeyDown(KeyCode.S))
        {

            EnqueueMovement(Directions.DOWN);
        }

        if (Input.GetKeyDown(KeyCode.D))
        {
            EnqueueMovement(Directions.RIGHT);

        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            uiManager.Pause();

        }
    }

    /// <summary>
    /// Eases the camera height toward one unit above the average world position of targetObject's
    /// children. With no target or no children it returns early, which also avoids dividing by
    /// zero.
    /// </summary>
    private void AdjustCamera()
    {
        if (targetObject == null || targetObject.childCount == 0)
            return;

        // Calculate the average position
        Vector3 averagePosition = Vector3.zero;
        foreach (Transform child in targetObject)
        {
            averagePosition += child.position;
        }
        averagePosition /= targetObject.childCount;


        // Each frame closes about Time.deltaTime * 2 of the remaining gap, roughly 3.3% at 60 fps,
        // so the camera trails the worm and settles smoothly.
        Vector3 newCameraPosition = new Vector3(
            cameraTransform.position.x, // Keep X unchanged
            Mathf.Lerp(cameraTransform.position.y, averagePosition.y + 1, Time.deltaTime*2), // Smooth Y transition
            cameraTransform.position.z  // Keep Z unchanged
        );

        cameraTransform.position = newCameraPosition;
    }


    /// <summary>
    /// A new consumer coroutine starts only when no step is in progress. Otherwise the direction
    /// waits in the queue for the running consumer to take it.
    /// </summary>
    private void EnqueueMovement(Directions direction)
    {
        movementQueue.Enqueue(direction);
        if (!isMoving)
            StartCoroutine(ProcessMovementQueue());
    }


    /// <summary>
    /// Ends any step and clears queued input, then deletes every child tagged Body under the player
    /// object. It returns the head and player to the origin with zero velocity and regrows
    /// bodyLength - 1 segments, so the length carries into the next round. With bodyLength 3, two
    /// parts are laid at one and two prefab widths left of the head.
    /// </summary>
    public void ResetPosition()
    {
        movementQueue.Clear();
        isMoving = false;
        if (moveRoutine != null) StopCoroutine(moveRoutine);

        wormSegments.Clear();
        wormSegments.Add(head);

        List<GameObject> childrenToRemove = new List<GameObject>();

        // Tagged children are gathered first and destroyed afterwards. AddBodyPart below places
        // new parts from wormSegments, which now holds only the head, so parts still awaiting
        // destruction do not affect the layout.
        for (int i = player.transform.childCount - 1; i >= 0; i--)
        {
            Transform child = player.transform.GetChild(i);
            if (child.CompareTag("Body"))
            {
                childrenToRemove.Add(child.gameObject);
            }
        }

        foreach (GameObject child in childrenToRemove)
        {
            Destroy(child);
        }

        head.transform.localPosition = Vector3.zero;

        player.transform.position = Vector3.zero;
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;

        isMoving = false;

        for (int i = 0; i < bodyLength - 1; i++)
        {
            AddBodyPart();
        }
    }

    /// <summary>
    /// Takes one direction per step and waits until the step ends, or as a fallback until
    /// elapsedTime exceeds twice moveDuration (0.4 s by default).
    /// </summary>
    private IEnumerator ProcessMovementQueue()
    {
        while (movementQueue.Count > 0)
        {
            Directions nextDirection = movementQueue.Dequeue();
            Move(nextDirection);
            yield return new WaitUntil(() => !isMoving || elapsedTime > moveDuration * 2);
        }
    }

    /// <summary>
    /// A press during a step stops the running slide and snaps every segment to its target, then
    /// retargets the body. The new step therefore starts from finished positions instead of a
    /// half-way point.
    /// </summary>
    private void Move(Directions direction)
    {
        if (bodyPartPrefab == null) return;

        if (isMoving)
        {
            StopCoroutine(moveRoutine);

            for (int i = 0; i < wormSegments.Count; i++)
            {
                if (i == 0)
                {
                    wormSegments[i].transform.localPosition = wormSegments[i].GetComponent<Head>().nextPos;
                }
                else
                {
                    wormSegments[i].transform.localPosition = wormSegments[i].GetComponent<BodyPart>().nextPos;
                }
            }

            UpdateWormNextPos();
        }

        bool blocked = false;
        RaycastHit hit;
        // The head's target is one prefab height or width away from its current local position in
        // the chosen direction.
        Vector3 newNextPos = head.transform.localPosition;

        switch (direction)
        {


            case Directions.UP:
                newNextPos += new Vector3(0, GetObjectHeight(bodyPartPrefab), 0);
                // The step is refused when a ray of length see from the head, cast along the
                // head's own axes, hits a collider tagged Body or Wall.
                blocked = (Physics.Raycast(head.transform.position, head.transform.up, out hit, see) && hit.collider.CompareTag("Body")) || (Physics.Raycast(head.transform.position, head.transform.up, out hit, see) && hit.collider.CompareTag("Wall"));
                Debug.DrawRay(head.transform.position, head.transform.up * see, Color.red, 1f);
                break;
            case Directions.DOWN:
                newNextPos += new Vector3(0, -GetObjectHeight(bodyPartPrefab), 0);
                blocked = (Physics.Raycast(head.transform.position, -head.transform.up, out hit, see) && hit.collider.CompareTag("Body")) || (Physics.Raycast(head.transform.position, -head.transform.up, out hit, see) && hit.collider.CompareTag("Wall"));
                Debug.DrawRay(head.transform.position, -head.transform.up * see, Color.red, 1f);
                break;
            case Directions.LEFT:
                newNextPos += new Vector3(-GetObjectWidth(bodyPartPrefab), 0, 0);
                blocked = (Physics.Raycast(head.transform.position, -head.transform.right, out hit, see) && hit.collider.CompareTag("Body")) || (Physics.Raycast(head.transform.position, -head.transform.right, out hit, see) && hit.collider.CompareTag("Wall"));
                Debug.DrawRay(head.transform.position, -head.transform.right * see, Color.red, 1f);
                break;
            case Directions.RIGHT:
                newNextPos += new Vector3(GetObjectWidth(bodyPartPrefab), 0, 0);
                blocked = (Physics.Raycast(head.transform.position, head.transform.right, out hit, see) && hit.collider.CompareTag("Body")) || (Physics.Raycast(head.transform.position, head.transform.right, out hit, see) && hit.collider.CompareTag("Wall"));
                Debug.DrawRay(head.transform.position, head.transform.right * see, Color.red, 1f);
                break;
        }

        // Only the head gets a new target here. Body parts keep the nextPos set by
        // UpdateWormNextPos or AddBodyPart, so each moves into the spot of the segment ahead.
        if (!blocked)
        {
            wormSegments[0].GetComponent<Head>().nextPos = newNextPos;
            if (moveRoutine != null) StopCoroutine(moveRoutine);
            moveRoutine = StartCoroutine(MoveWormBody());
        }
    }

    /// <summary>
    /// Appends a segment one prefab width left of the current tail and aims it at the tail's spot.
    /// With the tail at (0,0,0) and a width of 1, the new part spawns at (-1,0,0) with nextPos
    /// (0,0,0).
    /// </summary>
    public void AddBodyPart()
    {
        if (bodyPartPrefab == null) return;

        Vector3 tailPos = GetTailPos();
        Vector3 newPos = tailPos + (Vector3.left * GetObjectWidth(bodyPartPrefab));

        GameObject newSegment = Instantiate(bodyPartPrefab, player.transform);
        newSegment.transform.localPosition = newPos;

        BodyPart bodyPart = newSegment.GetComponent<BodyPart>();
        if (bodyPart != null)
        {
            bodyPart.nextPos = tailPos;
        }

        wormSegments.Add(newSegment);
    }

    /// <summary>
    /// Captures every start and target position together and lerps all segments in step over
    /// moveDuration. It then snaps them to their exact targets, because the last t stays below 1,
    /// retargets the body and clears isMoving so the queue can continue.
    /// </summary>
    private IEnumerator MoveWormBody()
    {
        isMoving = true;
        elapsedTime = 0f;

        Vector3[] startPositions = new Vector3[wormSegments.Count];
        Vector3[] nextPositions = new Vector3[wormSegments.Count];

        for (int i = 0; i < wormSegments.Count; i++)
        {
            startPositions[i] = wormSegments[i].transform.localPosition;
            nextPositions[i] = (i == 0) ? wormSegments[i].GetComponent<Head>().nextPos : wormSegments[i].GetComponent<BodyPart>().nextPos;
        }

        while (elapsedTime < moveDuration)
        {
            // A cleared isMoving ends the slide at its next frame, with no snap and no
            // retargeting.
            if (!isMoving) yield break;

            float t = elapsedTime / moveDuration;

            for (int i = 0; i < wormSegments.Count; i++)
            {
                wormSegments[i].transform.localPosition = Vector3.Lerp(startPositions[i], nextPositions[i], t);
            }

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        for (int i = 0; i < wormSegments.Count; i++)
        {
            wormSegments[i].transform.localPosition = nextPositions[i];
        }

        UpdateWormNextPos();
        isMoving = false;
    }

    /// <summary>
    /// Gives each body part the current position of the segment ahead of it and skips the head at
    /// index 0, whose target Move sets. With the head at (2,0,0) after a step, the part behind it
    /// gets nextPos (2,0,0).
    /// </summary>
    private void UpdateWormNextPos()
    {
        for (int i = wormSegments.Count - 1; i > 0; i--)
        {
            BodyPart bodyPart = wormSegments[i].GetComponent<BodyPart>();
            if (bodyPart != null)
            {
                bodyPart.nextPos = wormSegments[i - 1].transform.localPosition;
            }
        }
    }

    /// <summary>
    /// Paired with AddBodyPart after a burger, so the next ResetPosition keeps the extra segment.
    /// </summary>
    public void IncrementBodyLength() {
        bodyLength++;
    }

    private Vector3 GetTailPos()
    {
        return wormSegments.Last().transform.localPosition;
    }

    private float GetObjectHeight(GameObject obj)
    {
        return obj.GetComponent<Renderer>().bounds.size.y;
    }

    private float GetObjectWidth(GameObject obj)
    {
        return obj.GetComponent<Renderer>().bounds.size.x;
    }

    /// <summary>
    /// Each fail costs one life, refreshes both counters and plays hurtSound if the player object
    /// has an AudioSource. At zero or fewer lives the game-over overlay appears.
    /// </summary>
    public void LoseALife()
    {

        lives--;
        uiManager.UpdateUI();

        AudioSource playerAudio = player.GetComponent<AudioSource>();
        if (playerAudio != null)
        {
            playerAudio.PlayOneShot(hurtSound);
        }
        if (lives <= 0)
        {
            DeathTrigger();
        }

    }

    public void DeathTrigger()
    {
        uiManager.DisplayGameOver();
    }

    /// <summary>
    /// Restores length 2 and 3 lives, then restarts the level loop before rebuilding the worm.
    /// Because bodyLength is already 2 at that point, the first cutout of the new game is sized for
    /// 2.
    /// </summary>
    public void ResetScene()
    {
        uiManager.gameOverLayover.SetActive(false);
        bodyLength = 2;
        lives = 3;
        gotTheBurger = false;
        uiManager.UpdateUI();
        isMoving = false;
        levelManager.StartCutoutGeneration();
        ResetPosition();


    }
}
