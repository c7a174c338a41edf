/*
 * Each press of Space shows a numbered notification on the first NotificationPanel found, counting
 * up from 0.
 */
using UnityEngine;

public class NotificationController : MonoBehaviour
{
    private int _counter;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            var panel = FindObjectOfType<NotificationPanel>();
            panel.Show((_counter++).ToString());
        }
    }
}
