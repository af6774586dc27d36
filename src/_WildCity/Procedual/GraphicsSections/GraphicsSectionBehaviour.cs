/*
 * MonoBehaviour wrapper that lets a GraphicsSection be authored on a prefab and referenced from
 * assets such as BiomeHolder.
 */
using UnityEngine;

namespace _WildCity.Procedual.GraphicsSections
{
	public class GraphicsSectionBehaviour : MonoBehaviour
	{
		[SerializeField]
		private GraphicsSection _graphicsSection = new GraphicsSection();

		public GraphicsSection GraphicsSection { get { return _graphicsSection; } }
	}
}
