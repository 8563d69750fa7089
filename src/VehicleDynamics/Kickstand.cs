/*
 * Holds a single mounted flag, false on construction and set directly by Mount.
 */
namespace VehicleDynamics {
    public class Kickstand : IKickstand {
        public Kickstand() {
            IsMounted = false;
        }

        public bool IsMounted {
            get; private set;
        }

        public void Mount(bool isMounted) {
            IsMounted = isMounted;
        }
    }
}
