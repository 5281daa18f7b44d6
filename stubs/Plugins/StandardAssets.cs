// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): the base of the post effects, which draw nothing here.
namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// Empty here; Unity's Standard Assets base has support and material checks.
    /// </summary>
    public class PostEffectsBase : UnityEngine.MonoBehaviour
    {
    }
}
