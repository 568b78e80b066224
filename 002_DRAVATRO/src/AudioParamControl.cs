/*
 * Empty component declaring only an explicit public parameterless constructor.
 */
using UnityEngine;

public class AudioParamControl : MonoBehaviour {

	public AudioParamControl()
    {
    }
}
