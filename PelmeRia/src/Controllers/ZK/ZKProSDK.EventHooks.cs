/*
 * Attaches eleven of the terminal control's events to this class's handlers, and detaches the same
 * eleven. RegisterEvents and UnRegisterEvents have to be called in pairs, because the control
 * keeps every delegate added to it until that delegate is removed.
 */
namespace PelmeRia.Controllers.ZK
{
    public partial class ZKProSDK
    {
        /// <summary>
        /// Hooks the terminal's events to their handlers; called once the connection is made.
        /// </summary>
        private void RegisterEvents()
        {
            // Each += adds one more delegate, so a second RegisterEvents without an
            // UnRegisterEvents in between makes every handler run twice for each event.
            axCZKEM1.OnHIDNum += OnHidNum;
            axCZKEM1.OnVerify += OnUserVerify;
            axCZKEM1.OnFinger += OnFinger;
            axCZKEM1.OnFingerFeature += OnFingerFeature;
            axCZKEM1.OnEnrollFinger += OnEnrollFinger;
            axCZKEM1.OnConnected += OnConnected;
            axCZKEM1.OnAlarm += OnAlarm;
            axCZKEM1.OnDoor += OnDoor;
            axCZKEM1.OnKeyPress += OnKeyPress;
            axCZKEM1.OnAttTransaction += OnAttTransaction;
            axCZKEM1.OnAttTransactionEx += OnAttTransactionEx;
        }

        /// <summary>
        /// Unhooks what RegisterEvents hooked; called on disconnecting.
        /// </summary>
        private void UnRegisterEvents()
        {
            // Must remove exactly the handlers that RegisterEvents adds; a handler left out here
            // stays attached after disconnecting.
            axCZKEM1.OnHIDNum -= OnHidNum;
            axCZKEM1.OnVerify -= OnUserVerify;
            axCZKEM1.OnFinger -= OnFinger;
            axCZKEM1.OnFingerFeature -= OnFingerFeature;
            axCZKEM1.OnEnrollFinger -= OnEnrollFinger;
            axCZKEM1.OnConnected -= OnConnected;
            axCZKEM1.OnAlarm -= OnAlarm;
            axCZKEM1.OnDoor -= OnDoor;
            axCZKEM1.OnKeyPress -= OnKeyPress;
            axCZKEM1.OnAttTransaction -= OnAttTransaction;
            axCZKEM1.OnAttTransactionEx -= OnAttTransactionEx;
        }
    }
}
