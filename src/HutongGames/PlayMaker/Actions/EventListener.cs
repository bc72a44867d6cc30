/*
 * Subscribes a state machine to any public event on an object, found by name through reflection,
 * and sends a state event each time that event is raised. Awake looks up the event and builds a
 * handler bound to the DelegateN method that matches its parameter count. OnEnter adds that
 * handler to the current object and OnExit removes it. When the event is raised, each argument is
 * copied into the matching results variable if its type fits.
 */
using System;
using System.Reflection;
using LinqExpr = System.Linq.Expressions;
using Dollhouse.Core;
using HutongGames.PlayMaker;
using UnityEngine.Scripting;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.EventControl)]
    [Tooltip("Sends Events from a delegate")]
    public class EventListener : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmObject targetObject = new FsmObject();

        public string eventName;

        [ArrayEditor(typeof(DHSocket))]
        [UIHint(UIHint.Variable)]
        public FsmVar[] results;

        public FsmEvent calledEvent;

        /// <summary>
        /// Built once in Awake. It stays null when the event is not found or has too many
        /// parameters, and then subscribing and unsubscribing do nothing.
        /// </summary>
        private Delegate handler;
        private EventInfo evnt;

        /// <summary>
        /// The event's add and remove accessors, invoked on the target so the handler is attached
        /// to whatever object the variable holds.
        /// </summary>
        private MethodInfo add;
        private MethodInfo remove;

        public override void Reset()
        {
        }

        private void SubscribeEvent()
        {
            if(!targetObject.IsNone && targetObject.Value != null
                && handler != null && evnt != null)
                    add.Invoke(targetObject.Value, new[] { handler });
        }

        private void UnsubscribeEvent()
        {
            if(!targetObject.IsNone && targetObject.Value != null 
                && handler != null && evnt != null)
                    remove.Invoke(targetObject.Value, new[] { handler });
        }

        private void GetData()
        {
            if(!targetObject.IsNone)
            {
                // Uses the variable's declared ObjectType, not the runtime type of its value, so
                // the event must be public on that type or inherited by it.
                evnt = targetObject.ObjectType.GetEvent(eventName);

                if(evnt != null)
                {
                    add = evnt.GetAddMethod();
                    remove = evnt.GetRemoveMethod();

                    // The delegate type's Invoke signature gives the parameter list that the
                    // handler must accept.
                    ParameterInfo[] parameters = evnt.EventHandlerType.GetMethod("Invoke").GetParameters();

                    int paramsLenght = parameters.Length;

                    if(paramsLenght > 4)
                    {
                        LogError("Event have too manny params");
                        return;
                    }

                    Type[] delegateParams = new Type[parameters.Length];

                    for(int i = 0; i < paramsLenght; i++)
                        delegateParams[i] = parameters[i].ParameterType;

                    MethodInfo finalMethod = null;

                    // Picks the handler by parameter count. For example, an event with two
                    // parameters is bound to Delegate2, which sends its first argument to
                    // results[0] and its second to results[1].
                    switch(paramsLenght)
                    {
                        case 0:
                            finalMethod = GetType().GetMethod("Delegate");
                            break;
                        case 1:
                            finalMethod = GetType().GetMethod("Delegate1");
                            break;
                        case 2:
                            finalMethod = GetType().GetMethod("Delegate2");
                            break;
                        case 3:
                            finalMethod = GetType().GetMethod("Delegate3");
                            break;
                        case 4:
                            finalMethod = GetType().GetMethod("Delegate4");
                            break;
                    }

                    // Binds the chosen method to this action as the event's own delegate type. The
                    // DelegateN methods take object parameters, so one method can serve events
                    // whose arguments have different types.
                    if(Array.Exists(delegateParams, t => t.IsValueType))
                        handler = BuildBoxingHandler(finalMethod, delegateParams);
                    else
                        handler = System.Delegate.CreateDelegate(evnt.EventHandlerType, this, finalMethod);
                }
            }
        }

        public override void Awake()
        {
            GetData();
        }

        private Delegate BuildBoxingHandler(MethodInfo method, Type[] paramTypes)
        {
            LinqExpr.ParameterExpression[] args = new LinqExpr.ParameterExpression[paramTypes.Length];
            LinqExpr.Expression[] boxed = new LinqExpr.Expression[paramTypes.Length];
            for(int i = 0; i < paramTypes.Length; i++)
            {
                args[i] = LinqExpr.Expression.Parameter(paramTypes[i]);
                boxed[i] = LinqExpr.Expression.Convert(args[i], typeof(object));
            }
            LinqExpr.Expression call = LinqExpr.Expression.Call(LinqExpr.Expression.Constant(this), method, boxed);
            return LinqExpr.Expression.Lambda(evnt.EventHandlerType, call, args).Compile();
        }

        public override void OnEnter()
        {
            SubscribeEvent();
            // Finish only marks the action done; the subscription stays until OnExit.
            Finish();
        }

        /// <summary>
        /// The attribute keeps Unity's code stripping from removing this method, because it is
        /// reached only by name through reflection.
        /// </summary>
        [Preserve]
        public void Delegate()
        {
            if (calledEvent != null)
                Fsm.Event(calledEvent);
        }

        [Preserve]
        public void Delegate1(object param1)
        {
            // An argument is stored only when it is non-null, its results slot is not none, and
            // the slot's type can hold it; otherwise the variable keeps its old value. The results
            // array needs one entry for each event parameter.
            if(param1 != null && !results[0].IsNone && results[0].RealType.IsAssignableFrom(param1.GetType()))
                results[0].SetValue(param1);

            if (calledEvent != null)
                Fsm.Event(calledEvent);
        }

        [Preserve]
        public void Delegate2(object param1, object param2)
        {
            if(param1 != null && !results[0].IsNone && results[0].RealType.IsAssignableFrom(param1.GetType()))
                results[0].SetValue(param1);

            if(param2 != null && !results[1].IsNone && results[1].RealType.IsAssignableFrom(param2.GetType()))
                results[1].SetValue(param2);

            if (calledEvent != null)
                Fsm.Event(calledEvent);
        }

        [Preserve]
        public void Delegate3(object param1, object param2, object param3)
        {
            if(param1 != null && !results[0].IsNone && results[0].RealType.IsAssignableFrom(param1.GetType()))
                results[0].SetValue(param1);

            if(param2 != null && !results[1].IsNone && results[1].RealType.IsAssignableFrom(param2.GetType()))
                results[1].SetValue(param2);

            if (param3 != null && !results[2].IsNone && results[2].RealType.IsAssignableFrom(param3.GetType()))
                results[2].SetValue(param3);

            if (calledEvent != null)
                Fsm.Event(calledEvent);
        }

        [Preserve]
        public void Delegate4(object param1, object param2, object param3, object param4)
        {
            if(param1 != null && !results[0].IsNone && results[0].RealType.IsAssignableFrom(param1.GetType()))
                results[0].SetValue(param1);

            if(param2 != null && !results[1].IsNone && results[1].RealType.IsAssignableFrom(param2.GetType()))
                results[1].SetValue(param2);

            if (param3 != null && !results[2].IsNone && results[2].RealType.IsAssignableFrom(param3.GetType()))
                results[2].SetValue(param3);

            if (param4 != null && !results[3].IsNone && results[3].RealType.IsAssignableFrom(param4.GetType()))
                results[3].SetValue(param4);

            if (calledEvent != null)
                Fsm.Event(calledEvent);
        }

        public override void OnExit()
        {
            UnsubscribeEvent();
        }
    }
}
