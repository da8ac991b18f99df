// Stand-in for DOTween (DG.Tweening): no animation here, a tween lands on its end value at once.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static void DOLocalRotate(this Transform target, Vector3 endValue, float duration) => target.localEulerAngles = endValue;
    }
}
