// Stand-in for Zenject's MonoInstaller and SceneContext, the host's scene context that runs the
// project's installers: Run() makes a container, runs InstallBindings of every MonoInstaller on its
// game object and children, then injects every MonoBehaviour under its game object, inactive ones
// too. It covers its own hierarchy, not the whole process, because two stations run in one process here.
using UnityEngine;

namespace Zenject
{
    public class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        public virtual void InstallBindings() { }

        internal void Install(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }
    }

    public class SceneContext : MonoBehaviour
    {
        public DiContainer Container { get; private set; }

        public void Run()
        {
            Container = new DiContainer();
            foreach (MonoInstaller installer in GetComponentsInChildren<MonoInstaller>(true))
                installer.Install(Container);
            foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>(true))
                Container.Inject(behaviour);
        }
    }
}
