/*
 * A MonoBehaviour that keeps a list of running animations and advances each one once per frame
 * from Update. Run adds an animation and starts it. Each frame, any animation whose Update returns
 * false is dropped. Init must run before Run and the stop and count methods, because Init creates
 * the list.
 */
using System.Collections.Generic;
 using UnityEngine;

 public class AnimatedBehaviour : MonoBehaviour
 {
     
     private List<GenericAnimation> animations;
     
     private bool animationsPaused;

     public virtual void Init()
     {
         animations = new List<GenericAnimation>();
     }

     public void Run(GenericAnimation animation)
     {
         animations.Add(animation);
         
         animation.Start();
     }
     
     public void PauseAnimations()
     {
         animationsPaused = true;
     }
     
     public void ResumeAnimations()
     {
         animationsPaused = false;
     }

     public void StopAllAnimations()
     {
         animations.Clear();
     }
     
     public void StopAnimations(object obj)
     {
         for (int i = 0; i < animations.Count; i++)
         {
             if (animations[i].target == obj)
             {
                 animations.RemoveAt(i);
                 // Step back one so the element that shifted into slot i is checked as well.
                 i--;
             }
         }
     }

     public int GetAnimationCount(object obj)
     {
         int i = 0;
         for (int j = 0; j < animations.Count; j++)
         {
             if (animations[j].target == obj)
             {
                 i++;
             }
         }

         return i;
     }

     protected virtual void Update()
     {
         // The null check lets Update return early if Init has not run yet.
         if (animationsPaused || animations == null || animations.Count == 0)
         {
             return;
         }

         for (int i = 0; i < animations.Count; i++)
         {
             if(!animations[i].Update())
             {
                 animations.RemoveAt(i);
                 i--;
             }
         }
     }

 }
