/*
 * Tracks whether backgrounding was initiated and clears that flag whenever the app resumes.
 */
using SelveVia.Interfaces;

namespace SelveVia.Managers {
    public class CameraBackgroundManager: IBackgroundingOperation {
        public bool InitiatedBackgroundingOfApp { get; set; }
        public void HandleAppResume() {
            InitiatedBackgroundingOfApp = false;
        }
    }
}
