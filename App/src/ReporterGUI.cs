/*
 * Passes each OnGUI call on to the Reporter component on the same object, which is found in Awake.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour
{

    private Reporter reporter;

    void Awake ()
    {
        reporter = this.gameObject.GetComponent<Reporter>();
    }

    void OnGUI ()
    {
        reporter.OnGUIDraw ();
    }
}
