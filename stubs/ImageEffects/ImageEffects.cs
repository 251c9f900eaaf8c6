// Stand-in for the engine's standard-assets image effects: the scripts only name its namespace.
namespace UnityStandardAssets.ImageEffects
{
}
