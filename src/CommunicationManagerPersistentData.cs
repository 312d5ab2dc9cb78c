/*
 * Component that holds one CommunicationParameter in its CopiedParameter field.
 */
using Newtonsoft.Json;
using UnityEngine;

public class CommunicationManagerPersistentData : MonoBehaviour
{
    public CommunicationParameter CopiedParameter;
}
