/*
 * Relays an animation event that calls AnimationComplete to the assigned AnimationCallBack
 * delegate.
 */
using System;
using UnityEngine;
namespace itemsLib
{
    public class CustomAnimationEvent : MonoBehaviour
    {
        public Action AnimationCallBack;
        public void AnimationComplete()
        {
            AnimationCallBack();
        }
    }
}
