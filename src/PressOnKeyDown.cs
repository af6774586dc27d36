using UnityEngine;
using UnityEngine.UI;

public class PressOnKeyDown : MonoBehaviour {
    [SerializeField]
    private KeyCode _key = KeyCode.Return;

    // Update is called once per frame
    private void Update() {
        if (Input.GetKeyDown(_key)) {
            // Invokes listeners directly, regardless of interactable; requires a Button on this
            // object.
            GetComponent<Button>().onClick.Invoke();
        }
    }
}
