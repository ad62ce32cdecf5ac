// Replacement for the DestroyIt asset package (TagIt, Tag): a small working stand-in written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

namespace DestroyIt
{
	/// <summary>Surface materials a collider can be tagged with.</summary>
	public enum Tag { Concrete, Wood, Glass, Metal }

	/// <summary>Marks a collider's object with the surface materials that choose its hit effect.</summary>
	public class TagIt : MonoBehaviour
	{
		public List<Tag> tags = new List<Tag>();
	}
}
