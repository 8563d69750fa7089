// Stand-in for the traffic system's vehicle AI (TSTrafficAI), named by the terrain service's
// SpawnCargoDumper signature only.
using UnityEngine;

public class TSTrafficAI : MonoBehaviour
{
}
