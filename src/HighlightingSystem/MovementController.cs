/*
 * Oscillates the object around its starting position along the chosen axes, using a sine of a
 * counter that advances by speed per second. Each moving axis swings by its amplitude to either
 * side, and the other axes stay fixed.
 */
namespace HighlightingSystem
{
	using UnityEngine;

	public class MovementController : MonoBehaviour
	{		
		public bool moveX;
		public bool moveY;
		public bool moveZ;
		
		public float speed = 1.2f;
		public Vector3 amplitude = Vector3.one;

		private Transform tr;
		private float counter;
		private Vector3 initialOffsets;

		void Awake()
		{
			tr = GetComponent<Transform>();
			initialOffsets = tr.position;
			counter = 0;
		}

		void Update()
		{
			counter += Time.deltaTime * speed;
			Vector3 nextPosition = new Vector3(moveX ? initialOffsets.x + amplitude.x * Mathf.Sin(counter) : initialOffsets.x, 
			                                   moveY ? initialOffsets.y + amplitude.y * Mathf.Sin(counter) : initialOffsets.y, 
			                                   moveZ ? initialOffsets.z + amplitude.z * Mathf.Sin(counter) : initialOffsets.z);

			tr.position = nextPosition;
		}
	}

}
