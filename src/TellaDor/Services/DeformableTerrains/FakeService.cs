/*
 * On Start, finds the scene's Manager and registers with it every DeformableTerrain and every
 * TerrainModifier found in the scene.
 */
using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
	public class FakeService : MonoBehaviour
	{
		void Start()
		{
			// Register terrains on start
			Manager manager = FindObjectOfType<Manager>();
			foreach (DeformableTerrain terrain in FindObjectsOfType<DeformableTerrain>())
			{
				manager.RegisterTerrain(terrain);
			}

			foreach (TerrainModifier modifier in FindObjectsOfType<TerrainModifier>())
			{
				manager.RegisterTerrainModifier(modifier);
			}
		}
	}
}
