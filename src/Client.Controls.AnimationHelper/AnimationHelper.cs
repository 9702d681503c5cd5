/*
 * Shortcut factories for WPF key-frame animations and their frames, with key times given in
 * seconds.
 */
using System;
using System.Windows.Media.Animation;

namespace Client.Controls.AnimationHelper
{
    public static class AnimationHelper
    {
        public static DoubleAnimationUsingKeyFrames BuildDoubleAni()
        {
            return new DoubleAnimationUsingKeyFrames();
        }

        public static EasingDoubleKeyFrame BuildEasingDoubleKeyFrame(double seconds, double value)
        {
            // The key time counts from the animation's start; for example, 0.5 gives a frame
            // reached 500 ms in, interpolated toward value.
            return new EasingDoubleKeyFrame(value, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(seconds)));
        }

        public static ObjectAnimationUsingKeyFrames BuildObjectAni()
        {
            return new ObjectAnimationUsingKeyFrames();
        }

        public static DiscreteObjectKeyFrame BuildDiscreteObjectKeyFrame(double seconds, object value)
        {
            // Discrete frames jump to value at the key time, with no interpolation.
            return new DiscreteObjectKeyFrame(value, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(seconds)));
        }
    }
}
