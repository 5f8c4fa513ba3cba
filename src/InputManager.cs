/*
 * Turns touches into two virtual thumb sticks: a touch that starts on the left half of the screen
 * drives movement, and one that starts on the right half drives attack. The EasyTouch start, swipe
 * and touch-up events claim a stick for one finger, move its thumb image, and release it.
 * Positions are kept as normalized screen coordinates in static fields that other code reads
 * through MoveInput, AttackInput and Fire. When the attack finger lifts after moving, the swipe is
 * stored as a fire input until Fire reads it. Awake stores the singleton, and Start calls Reset,
 * which hides all four images.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputManager : MonoBehaviour {

    //Gui Vars for both left and right sticks
    [SerializeField]
    private Image leftThumbImage,
                  leftOrigin,
                  rightThumbImage,
                  rightOrigin;
    [SerializeField]
    private Canvas uiCanvas;

    //initial position of touch (for calculations)
    private static Vector2 moveStart,
                           curMove,
                           attackStart,
                           curAttack;
    /// <summary>
    /// Offset of the last attack swipe, kept until Fire returns it once.
    /// </summary>
    public static Vector2 fireInput;//touch swipe for a fire input


    //Storage and class access for singleton
    private static InputManager inputManager;


    /// <summary>
    /// Finger index that owns each stick; -1 means the stick is free and a new touch on that side
    /// may claim it.
    /// </summary>
    private int moveIndex = -1;
    private int attackIndex = -1;
    /// <summary>
    /// Returns the instance stored by the latest Awake, or null before any Awake has run.
    /// </summary>
    static public InputManager Instance()
    {
        return inputManager;
    }

    void OnEnable()
    {
        EasyTouch.On_TouchStart += OnTouchStart;
        EasyTouch.On_Swipe += OnTouchMove;
        EasyTouch.On_TouchUp += OnTouchEnd;
    }


    /// <summary>
    /// Besides unsubscribing, clears positions and finger ownership so no stick keeps a stale
    /// offset or finger once the object is enabled again; the images stay as they are.
    /// </summary>
    void OnDisable()
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_Swipe -= OnTouchMove;
        EasyTouch.On_TouchUp -= OnTouchEnd;

        //clean up
        fireInput = attackStart = moveStart = curMove = curAttack = Vector2.zero;
        moveIndex = attackIndex = -1;

    }

    /// <summary>
    /// Removing a handler that is not subscribed leaves a C# event unchanged, so repeating the
    /// removals after OnDisable does no harm.
    /// </summary>
    void OnDestroy()
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_Swipe -= OnTouchMove;
        EasyTouch.On_TouchUp -= OnTouchEnd;
    }
    //There can be only one(!singleton)
    void Awake()
    {
        inputManager = this;
    }



    // Use this for initialization
    void Start()
    {
        // Hides the images and clears all state before the first touch arrives.
        Reset();
    }

    // Use this to reset the InputManager to its starting state ( dragged off, inputs zeroed )
    public void Reset()
    {
        fireInput = attackStart = moveStart = curMove = curAttack = Vector2.zero;
        leftThumbImage.enabled = false;
        leftOrigin.enabled = false;
        rightThumbImage.enabled = false;
        rightOrigin.enabled = false;
        moveIndex = attackIndex = -1;
    }

    //Event Dispatch Methods
    void OnTouchStart(Gesture g)
    {
        // Touch position scaled to 0..1 of the screen; x below 0.5 is the left half.
        Vector2 tp = g.NormalizedPosition();
        // The left half is claimed only while no finger holds the move stick.
        if (tp.x < .5f && moveIndex == -1)
        {
            //Left side of screen
            moveStart = curMove = tp;
            // Remembers which finger owns the stick, so the move and end handlers ignore other
            // fingers.
            moveIndex = g.fingerIndex;

            leftOrigin.enabled = true;
            leftThumbImage.enabled = true;

            //!!!!Watch out for Unity coordinate system (mouse position vs screen GUI rect)!!!!!!
            leftOrigin.transform.position =
                uiCanvas.worldCamera.ScreenToWorldPoint(new Vector3(moveStart.x * uiCanvas.pixelRect.width,
                                                      moveStart.y * uiCanvas.pixelRect.height,
                                                      leftThumbImage.transform.position.z));

            leftThumbImage.transform.position =
                uiCanvas.worldCamera.ScreenToWorldPoint(new Vector3(curMove.x * uiCanvas.pixelRect.width,
                                                      curMove.y * uiCanvas.pixelRect.height,
                                                      leftThumbImage.transform.position.z));
        }
        else if (tp.x >= .5f && attackIndex == -1)
        {
            attackStart = curAttack = tp;
            attackIndex = g.fingerIndex;

            rightOrigin.enabled = true;
            rightThumbImage.enabled = true;

            rightOrigin.transform.position =
                uiCanvas.worldCamera.ScreenToWorldPoint(new Vector3(attackStart.x * uiCanvas.pixelRect.width,
                                                      attackStart.y * uiCanvas.pixelRect.height,
                                                      leftThumbImage.transform.position.z));

            rightThumbImage.transform.position =
                uiCanvas.worldCamera.ScreenToWorldPoint(new Vector3(curAttack.x * uiCanvas.pixelRect.width,
                                                      curAttack.y * uiCanvas.pixelRect.height,
                                                      leftThumbImage.transform.position.z));
        }
    }
    void OnTouchMove(Gesture g)
    {
        Vector2 tp = g.NormalizedPosition();
        // Only the thumb follows the finger; the origin image stays where the touch began, so the
        // gap between them shows the stick offset.
        if (g.fingerIndex == moveIndex)
        {
            curMove = tp;
            leftThumbImage.transform.position =
                uiCanvas.worldCamera.ScreenToWorldPoint(new Vector3(curMove.x * uiCanvas.pixelRect.width,
                                                      curMove.y * uiCanvas.pixelRect.height,
                                                      leftThumbImage.transform.position.z));
        }
        else if (g.fingerIndex == attackIndex)
        {
            curAttack = tp;
            rightThumbImage.transform.position =
                uiCanvas.worldCamera.ScreenToWorldPoint(new Vector3(curAttack.x * uiCanvas.pixelRect.width,
                                                      curAttack.y * uiCanvas.pixelRect.height,
                                                      leftThumbImage.transform.position.z));
        }

    }
    public void OnTouchEnd(Gesture g)
    {
        Vector2 tp = g.NormalizedPosition();
        // Lifting the owning finger frees the stick and zeroes its offset, so MoveInput returns
        // zero until a new touch.
        if (g.fingerIndex == moveIndex)
        {
            moveIndex = -1;
            moveStart = curMove = Vector2.zero;

            leftOrigin.enabled = false;
            leftThumbImage.enabled = false;
        }
        else if (g.fingerIndex == attackIndex)
        {
            attackIndex = -1;
            // A tap that never moved leaves fireInput as it was, so any value not yet read is
            // kept.
            if (attackStart != curAttack)
            {//only not a "quick tap" because this involves a calc with attackstart
                // Example: a start of (0.6, 0.4) and an end of (0.8, 0.5) store a fire input of
                // (0.2, 0.1).
                fireInput = curAttack - attackStart;
            }
            attackStart = curAttack = Vector2.zero;

            rightOrigin.enabled = false;
            rightThumbImage.enabled = false;

        }


    }



    // Retrieve move direction
    static public Vector2 MoveInput()
    {
        // Raw offset, not normalized, so its length grows with drag distance; e.g. a start of
        // (0.2, 0.3) and a current of (0.3, 0.3) give (0.1, 0).
        return curMove - moveStart;
    }

    // Retrieve attack direction
    static public Vector2 AttackInput()
    {
        // Direction only; Unity's normalized returns zero for a zero vector, so this is zero when
        // no attack finger is held.
        return (curAttack - attackStart).normalized;
    }
    static public Vector2 Fire()
    {
        // Consumes the stored swipe: the first call returns it and clears it, and later calls
        // return zero until another swipe ends.
        if (fireInput != Vector2.zero)
        {
            Vector2 ret = fireInput;
            fireInput = Vector2.zero;
            return ret;
        }
        return Vector2.zero;
    }

}
