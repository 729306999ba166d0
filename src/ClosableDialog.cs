/*
 * Destroys its own game object when Close is called, removing the dialog.
 */
using UnityEngine;

public class ClosableDialog : MonoBehaviour
{
    public void Close()
    {
        Destroy(gameObject);
    }
}
