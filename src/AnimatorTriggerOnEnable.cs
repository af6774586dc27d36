/*
 * Fires the configured Animator trigger every time the object is enabled.
 */
using UnityEngine;

public class AnimatorTriggerOnEnable : MonoBehaviour
{
    [SerializeField] private string _trigger;

    public void OnEnable()
    {
        GetComponent<Animator>().SetTrigger(_trigger);
    }
}
