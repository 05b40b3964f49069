// Stand-in for VRTK: the controller's button events, raised by the host, and haptics, printed.
// Not VRTK's code; see README.md.
using UnityEngine;

namespace VRTK
{
    /// <summary>
    /// This stub's event data carries no fields, unlike VRTK's, which carries data such as the
    /// button pressure and the touchpad axis.
    /// </summary>
    public struct ControllerInteractionEventArgs { }

    public delegate void ControllerInteractionEventHandler(object sender, ControllerInteractionEventArgs e);

    public class VRTK_ControllerEvents : MonoBehaviour
    {
        public event ControllerInteractionEventHandler TriggerPressed, TriggerReleased, GripPressed, GripReleased, ButtonOnePressed, ButtonOneReleased;

        public void OnTriggerPressed(ControllerInteractionEventArgs e) => TriggerPressed?.Invoke(this, e);
        public void OnTriggerReleased(ControllerInteractionEventArgs e) => TriggerReleased?.Invoke(this, e);
        public void OnGripPressed(ControllerInteractionEventArgs e) => GripPressed?.Invoke(this, e);
        public void OnGripReleased(ControllerInteractionEventArgs e) => GripReleased?.Invoke(this, e);
        public void OnButtonOnePressed(ControllerInteractionEventArgs e) => ButtonOnePressed?.Invoke(this, e);
        public void OnButtonOneReleased(ControllerInteractionEventArgs e) => ButtonOneReleased?.Invoke(this, e);
    }

    public class VRTK_ControllerActions : MonoBehaviour
    {
        public void TriggerHapticPulse(float strength) => Debug.Log("Haptic pulse " + strength + " on " + gameObject.name);
    }
}
