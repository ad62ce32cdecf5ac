/*
 * Spins the object continuously by speedX, speedY and speedZ degrees per second about its axes.
 */
namespace HighlightingSystem
{
	using UnityEngine;

	public class RotationController : MonoBehaviour
	{
		public float speedX = 20.0f;
		public float speedY = 40.0f;
		public float speedZ = 80.0f;
		
		private Transform tr;

		void Awake()
		{
			tr = GetComponent<Transform>();
		}

		void Update()
		{
			tr.Rotate(speedX * Time.deltaTime, speedY * Time.deltaTime, speedZ * Time.deltaTime);
		}
	}

}
