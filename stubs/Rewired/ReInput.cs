// Stand-in for Rewired (input devices): ReInput's players and joysticks, Rewired.Player reading named
// actions ("Fire", "Interact", "Cancel", ...) whose values the host sets frame by frame, joystick rumble.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        public sealed class PlayerHelper
        {
            internal readonly Dictionary<int, Player> m_Players = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                if (!m_Players.TryGetValue(playerId, out Player p)) m_Players[playerId] = p = new Player();
                return p;
            }
        }

        public sealed class ControllerHelper
        {
            internal readonly List<Joystick> m_Joysticks = new List<Joystick>();

            public Joystick[] GetJoysticks() { return m_Joysticks.ToArray(); }
        }

        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        internal static void Connect(Joystick j, int playerId)
        {
            controllers.m_Joysticks.Add(j);
            players.GetPlayer(playerId).controllers.m_Joysticks.Add(j);
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs());
        }

        internal static void Disconnect(Joystick j)
        {
            if (!controllers.m_Joysticks.Remove(j)) return;
            foreach (var p in players.m_Players.Values) p.controllers.m_Joysticks.Remove(j);
            ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs());
        }

        internal static void EndFrame()
        {
            foreach (var p in players.m_Players.Values)
            {
                p.m_Down.Clear();
                p.m_Up.Clear();
            }
        }

        internal static void Reset()
        {
            players.m_Players.Clear();
            controllers.m_Joysticks.Clear();
            ControllerConnectedEvent = null;
            ControllerDisconnectedEvent = null;
        }
    }

    public sealed class ControllerStatusChangedEventArgs : EventArgs { }

    public class Player
    {
        public sealed class ControllerHelper
        {
            internal readonly List<Joystick> m_Joysticks = new List<Joystick>();

            public IList<Joystick> Joysticks { get { return m_Joysticks.AsReadOnly(); } }
        }

        internal readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        internal readonly HashSet<string> m_Down = new HashSet<string>(), m_Up = new HashSet<string>();
        public readonly ControllerHelper controllers = new ControllerHelper();

        internal Player() { }

        internal void Set(string action, float value)
        {
            float old = GetAxis(action);
            m_Values[action] = value;
            if (old == 0f && value != 0f) m_Down.Add(action);
            if (old != 0f && value == 0f) m_Up.Add(action);
        }

        public float GetAxis(string actionName) { return m_Values.TryGetValue(actionName, out float v) ? v : 0f; }
        public bool GetButton(string actionName) { return GetAxis(actionName) != 0f; }
        public bool GetButtonDown(string actionName) { return m_Down.Contains(actionName); }
        public bool GetButtonUp(string actionName) { return m_Up.Contains(actionName); }
    }

    public class Joystick
    {
        internal float m_LeftMotor, m_RightMotor;
        public bool supportsVibration { get; internal set; }

        public void SetVibration(float leftMotorValue, float rightMotorValue)
        {
            if (!supportsVibration) return;
            m_LeftMotor = leftMotorValue;
            m_RightMotor = rightMotorValue;
        }

        public void StopVibration() { m_LeftMotor = m_RightMotor = 0f; }
    }
}

namespace UnityStandIn
{
    /// <summary>The host's side of the Rewired stand-in: action values per frame, joysticks plugged in and out.</summary>
    public static class RewiredInput
    {
        public static void Press(string action, int playerId = 0) { Rewired.ReInput.players.GetPlayer(playerId).Set(action, 1f); }

        public static void Release(string action, int playerId = 0) { Rewired.ReInput.players.GetPlayer(playerId).Set(action, 0f); }

        public static void SetAxis(string action, float value, int playerId = 0) { Rewired.ReInput.players.GetPlayer(playerId).Set(action, value); }

        public static Rewired.Joystick ConnectJoystick(bool supportsVibration = true, int playerId = 0)
        {
            var j = new Rewired.Joystick { supportsVibration = supportsVibration };
            Rewired.ReInput.Connect(j, playerId);
            return j;
        }

        public static void DisconnectJoystick(Rewired.Joystick joystick) { Rewired.ReInput.Disconnect(joystick); }

        public static float Vibration(Rewired.Joystick joystick, int motor) { return motor == 0 ? joystick.m_LeftMotor : joystick.m_RightMotor; }
    }
}
