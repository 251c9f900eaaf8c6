// Stand-in for the EZCameraShake library: the scripts only name its namespace.
namespace EZCameraShake
{
}
