// Stand-in for the engine's Animator (UnityEngine): keeps parameters, layer weights and played states.
using System.Collections.Immutable;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        ImmutableDictionary<string, object> parameters = ImmutableDictionary<string, object>.Empty;
        ImmutableDictionary<int, string> states = ImmutableDictionary<int, string>.Empty;
        ImmutableDictionary<int, float> weights = ImmutableDictionary<int, float>.Empty;

        public void SetBool(string name, bool value)
        {
            parameters = parameters.SetItem(name, value);
        }

        public bool GetBool(string name)
        {
            return parameters.GetValueOrDefault(name) is bool b && b;
        }

        public void SetFloat(string name, float value)
        {
            parameters = parameters.SetItem(name, value);
        }

        public float GetFloat(string name)
        {
            return parameters.GetValueOrDefault(name) is float f ? f : 0;
        }

        public void SetInteger(string name, int value)
        {
            parameters = parameters.SetItem(name, value);
        }

        public int GetInteger(string name)
        {
            return parameters.GetValueOrDefault(name) is int i ? i : 0;
        }

        public void SetTrigger(string name)
        {
            SetBool(name, true);
        }

        public void Play(string state, int layer = -1)
        {
            states = states.SetItem(layer < 0 ? 0 : layer, state);
        }

        public void SetLayerWeight(int layer, float weight)
        {
            weights = weights.SetItem(layer, weight);
        }

        public float GetLayerWeight(int layer)
        {
            return weights.TryGetValue(layer, out float w) ? w : layer == 0 ? 1 : 0;
        }

        public string CurrentState(int layer = 0)
        {
            return states.GetValueOrDefault(layer);
        }
    }
}
