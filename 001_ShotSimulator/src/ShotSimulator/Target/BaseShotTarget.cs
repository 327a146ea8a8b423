/*
 * Serves as the base for shootable targets. Each interaction entry point and Unity's FixedUpdate
 * pass a ShotTargetInteractiveType to one dispatcher. The dispatcher forwards the matching
 * callback to every enabled component in shotTargetComponents, in list order. Nothing is forwarded
 * while IsRunning is false, so the flag has to be set before components react.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ShotSimulator.Target
{ 
    public abstract class BaseShotTarget : MonoBehaviour
    {
        /// <summary>
        /// This flag gates all dispatching. It defaults to false, so a new target ignores every
        /// event until something sets it.
        /// </summary>
        public bool IsRunning { get; set; }

        /// <summary>
        /// The list starts empty, so events reach no component until entries are added.
        /// </summary>
        protected List<BaseShotTargetComponent> shotTargetComponents = new List<BaseShotTargetComponent>();
    
        public virtual void OnEnter()
        {
            ExecuteInteractive(ShotTargetInteractiveType.OnEnter);
        }

        public virtual void OnHovering()
        {               
            ExecuteInteractive(ShotTargetInteractiveType.OnHovering);
        }

        /// <summary>
        /// Unity calls this on each physics step, so enabled components receive OnFixedUpdate
        /// continuously while the target is running.
        /// </summary>
        public virtual void FixedUpdate()
        {
            ExecuteInteractive(ShotTargetInteractiveType.OnFixedUpdate);
        }

        public virtual void OnClick()
        {             
            ExecuteInteractive(ShotTargetInteractiveType.OnClick);
        }

        public virtual void OnExit()
        {
            ExecuteInteractive(ShotTargetInteractiveType.OnExit);
        }

        /// <summary>
        /// The running flag is checked once per event. Components whose enable field is false are
        /// skipped.
        /// </summary>
        private void ExecuteInteractive(ShotTargetInteractiveType type)
        {
            if(IsRunning) 
            {
                foreach(var comp in shotTargetComponents)
                {
                    if(comp.enable)
                    {
                        switch(type)
                        {
                            case ShotTargetInteractiveType.OnEnter:
                                comp.OnEnter();
                                break;

                            case ShotTargetInteractiveType.OnHovering:
                                comp.OnHovering();
                                break;

                            case ShotTargetInteractiveType.OnClick:
                                comp.OnClick();
                                break;

                            case ShotTargetInteractiveType.OnFixedUpdate:
                                comp.OnFixedUpdate();
                                break;

                            case ShotTargetInteractiveType.OnUpdate:
                                comp.OnUpdate();
                                break;

                            case ShotTargetInteractiveType.OnExit:
                                comp.OnExit();
                                break;
                        }
                    }
                }
            }
        }
    }
}
