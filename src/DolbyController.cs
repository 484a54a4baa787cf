/*
 * Only holds a serialized status prefab reference; it has no behaviour.
 */
using UnityEngine;

public class DolbyController : MonoBehaviour
{
    [SerializeField]
    private Transform statusTextMeshPrefab;
}
