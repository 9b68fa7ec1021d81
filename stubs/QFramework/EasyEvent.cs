// Replacement for QFramework's EasyEvent / IUnRegister (ActionKit.OnUpdate registrations), written from the project's calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QFramework
{
    public interface IUnRegister
    {
        void UnRegister();
    }

    public class EasyEvent
    {
        internal class Registration : IUnRegister
        {
            public EasyEvent Owner;
            public Action Callback;
            public bool Active = true;
            public bool HasDependency;
            public GameObject Dependency; // destroyed before it ever woke (no OnDestroy): still unregistered

            public void UnRegister()
            {
                Active = false;
                Owner._registrations.Remove(this);
            }
        }

        private readonly List<Registration> _registrations = new List<Registration>();

        public IUnRegister Register(Action onEvent)
        {
            var registration = new Registration { Owner = this, Callback = onEvent };
            _registrations.Add(registration);
            return registration;
        }

        /// <summary>Calls every registered callback; an exception is logged and the others still run.</summary>
        internal void Trigger()
        {
            foreach (var registration in _registrations.ToArray())
            {
                if (!registration.Active) continue;
                if (registration.HasDependency && registration.Dependency == null)
                {
                    registration.UnRegister();
                    continue;
                }
                // QFramework's EasyEvent invokes one multicast delegate instead, so there the
                // first exception reaches the caller of Trigger and the later callbacks don't run.
                try
                {
                    registration.Callback?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public static class UnRegisterExtensions
    {
        private static readonly List<IUnRegister> SceneScoped = new List<IUnRegister>();
        private static bool _sceneHooked;

        public static IUnRegister UnRegisterWhenCurrentSceneUnloaded(this IUnRegister self)
        {
            if (!_sceneHooked)
            {
                _sceneHooked = true;
                SceneManager.sceneUnloaded += _ =>
                {
                    var all = SceneScoped.ToArray();
                    SceneScoped.Clear();
                    foreach (var unRegister in all) unRegister.UnRegister();
                };
            }
            SceneScoped.Add(self);
            return self;
        }

        public static IUnRegister UnRegisterWhenGameObjectDestroyed(this IUnRegister self, GameObject gameObject)
        {
            // A null GameObject unregisters at once in this stub; QFramework's version throws when
            // it adds its trigger component to null.
            if (gameObject == null)
            {
                self.UnRegister(); // already gone
                return self;
            }
            gameObject.GetOrAddComponent<UnRegisterOnDestroyTrigger>().Add(self);
            if (self is EasyEvent.Registration registration)
            {
                registration.HasDependency = true;
                registration.Dependency = gameObject;
            }
            return self;
        }
    }

    /// <summary>Unregisters its registrations when its GameObject is destroyed.</summary>
    public class UnRegisterOnDestroyTrigger : MonoBehaviour
    {
        private readonly List<IUnRegister> _unRegisters = new List<IUnRegister>();

        public void Add(IUnRegister unRegister)
        {
            _unRegisters.Add(unRegister);
        }

        private void OnDestroy()
        {
            foreach (var unRegister in _unRegisters.ToArray()) unRegister.UnRegister();
            _unRegisters.Clear();
        }
    }
}
