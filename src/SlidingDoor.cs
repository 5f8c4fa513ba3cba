/*
 * Opens two door halves when anything on triggerMask is within triggerRadius and closes them when
 * nothing is. Each frame the sphere check is compared with the last frame's result; a change plays
 * the open or close sound and starts movement, and movement stops once the left door reaches its
 * target.
 */
using UnityEngine;

public class SlidingDoor : MonoBehaviour
{
	[SerializeField]private LayerMask triggerMask;
	[SerializeField]private float triggerRadius;
	[SerializeField]private Transform rightDoor, leftDoor;
	[SerializeField]private float moveAmount, moveTime;

	private bool isTriggered, isMoving;
	private float rPos, lPos;

	void Start()
	{
		// Start records the closed x positions that the open and closed limits are measured from.
		rPos = rightDoor.localPosition.x;
		lPos = leftDoor.localPosition.x;
	}
	
	// Update is called once per frame
	void Update()
	{
		bool wasTriggered = isTriggered;
		isTriggered = Physics.CheckSphere(transform.position, triggerRadius, triggerMask);

		// The sound and movement only start when the trigger state changes, not on every frame the
		// state holds.
		if (wasTriggered != isTriggered)
		{
			isMoving = true;

			if (isTriggered)
			{
				SoundManager.PlaySoundAt(GameSound.Gameplay_SnowDoor_Open, transform.position);
			}
			else
			{
				SoundManager.PlaySoundAt(GameSound.Gameplay_SnowDoor_Close, transform.position);
			}
		}

		if (isMoving)
		{
			if (isTriggered)
			{
				// Speed is moveAmount / moveTime per second, e.g. moveAmount 2 and moveTime 0.5
				// move 4 units per second and open fully in 0.5 s; Max stops the right door
				// exactly at rPos - moveAmount.
				rightDoor.localPosition = new Vector3(Mathf.Max(rightDoor.localPosition.x - Time.deltaTime * moveAmount / moveTime, rPos - moveAmount),
				                                      rightDoor.localPosition.y,
				                                      rightDoor.localPosition.z);

				leftDoor.localPosition = new Vector3(Mathf.Min(leftDoor.localPosition.x + Time.deltaTime * moveAmount / moveTime, lPos + moveAmount),
				                                      leftDoor.localPosition.y,
				                                      leftDoor.localPosition.z);
				// The clamp lands the left door on its limit exactly, so this equality test ends
				// the movement.
				if (leftDoor.localPosition.x == lPos + moveAmount)
				{
					isMoving = false;
				}
			}
			else
			{
				// Closing reverses both directions, with clamps at the recorded closed positions.
				rightDoor.localPosition = new Vector3(Mathf.Min(rightDoor.localPosition.x + Time.deltaTime * moveAmount / moveTime, rPos),
				                                      rightDoor.localPosition.y,
				                                      rightDoor.localPosition.z);
				
				leftDoor.localPosition = new Vector3(Mathf.Max(leftDoor.localPosition.x - Time.deltaTime * moveAmount / moveTime, lPos),
				                                      leftDoor.localPosition.y,
				                                      leftDoor.localPosition.z);
				if (leftDoor.localPosition.x == lPos)
				{
					isMoving = false;
				}
			}
		}
	}
}
