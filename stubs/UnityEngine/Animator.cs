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

        public void Play(string state, int layer = -1)
        {
            states = states.SetItem(layer < 0 ? 0 : layer, state);
        }

        public void SetLayerWeight(int layer, float weight)
        {
            weights = weights.SetItem(layer, weight);
        }
    }
}
