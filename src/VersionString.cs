/*
 * Exposes the version string set on the component, read-only.
 */
using UnityEngine;

public class VersionString : MonoBehaviour
{
    [SerializeField] private string _version = null;

    public string Version => _version;
}
