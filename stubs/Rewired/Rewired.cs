// Stand-in for the Rewired input library's player and controller queries, written from the scripts' calls.
using System.Collections.Generic;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick
    }

    public class Controller
    {
        public ControllerType type;
    }

    public class ControllerHelper
    {
        internal readonly Controller last = new Controller();

        public Controller GetLastActiveController()
        {
            return last;
        }
    }

    public class Player
    {
        public readonly ControllerHelper controllers = new ControllerHelper();

        public bool GetButton(string action)
        {
            return ReInput.Value(ReInput.now, action) != 0;
        }

        public bool GetButtonDown(string action)
        {
            return GetButton(action) && ReInput.Value(ReInput.before, action) == 0;
        }

        public bool GetButtonUp(string action)
        {
            return !GetButton(action) && ReInput.Value(ReInput.before, action) != 0;
        }

        public float GetAxis(string action)
        {
            return ReInput.Value(ReInput.now, action);
        }

        public float GetAxisRaw(string action)
        {
            return ReInput.Value(ReInput.now, action);
        }
    }

    public class PlayerHelper
    {
        internal readonly Player player = new Player();

        public Player GetPlayer(int playerId)
        {
            return player;
        }
    }

    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();
        static readonly Dictionary<string, float> set = new Dictionary<string, float>();
        internal static Dictionary<string, float> now = new Dictionary<string, float>();
        internal static Dictionary<string, float> before = new Dictionary<string, float>();

        internal static float Value(Dictionary<string, float> values, string action)
        {
            values.TryGetValue(action, out float value);
            return value;
        }

        internal static void HostSet(string action, float value)
        {
            set[action] = value;
        }

        internal static void HostSetController(ControllerType type)
        {
            players.player.controllers.last.type = type;
        }

        internal static void HostBeginFrame()
        {
            before = now;
            now = new Dictionary<string, float>(set);
        }

        internal static void HostReset()
        {
            set.Clear();
            now.Clear();
            before.Clear();
            HostSetController(ControllerType.Keyboard);
        }
    }
}
