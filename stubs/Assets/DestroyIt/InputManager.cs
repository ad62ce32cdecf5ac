// Replacement for the DestroyIt asset package (InputManager): a small working stand-in written from the game's calls.
using UnityEngine;

namespace DestroyIt
{
	/// <summary>Holds the hit-effect prefabs, one per surface, that weapons spawn where they strike.</summary>
	public class InputManager : MonoBehaviour
	{
		static InputManager instance;

		public GameObject strikeConcretePrefab;
		public GameObject strikeDirtPrefab;
		public GameObject strikeGlassPrefab;
		public GameObject strikeMetalPrefab;
		public GameObject strikeWoodPrefab;

		/// <summary>The scene's InputManager; an empty one (no effects) when the scene has none.</summary>
		public static InputManager Instance
		{
			get
			{
				if (instance == null)
					instance = new GameObject("InputManager").AddComponent<InputManager>();
				return instance;
			}
		}

		void Awake()
		{
			instance = this;
		}
	}
}
