/*
 * Holds at most one MarkerToolCanvas for the owner, creating it on Start and dropping it on Stop;
 * property calls go to the live canvas, or return fixed results when none exists.
 */
namespace MarkerTool
{
    using CMCCommon;
    public class Marker
    {
        private IMarkerOwner owner;
        private MarkerToolCanvas canvas;
        public Marker(IMarkerOwner aOwner)
        {
            this.owner = aOwner;
        }

        public void Start()
        {
            // A repeated Start stops the running canvas first, so only one canvas is live.
            if (this.canvas != null)
            {
                this.Stop();
            }
            this.canvas = new MarkerToolCanvas(this.owner);
            this.canvas.Start();
        }

        public void Stop()
        {
            if (this.canvas != null)
            {
                this.canvas.Stop();
                // Clearing the field makes a second Stop do nothing and sends property calls down
                // their no-canvas path.
                this.canvas = null;
            }
        }

        public long SetProperty(MarkerToolCanvas.Property property, object propertyValue)
        {
            if (this.canvas == null)
            {
                // -1 means no canvas is running.
                return -1L;
            }
            return this.canvas.SetProperty(property, propertyValue);
        }
        public object GetProperty(MarkerToolCanvas.Property property, object propertyValue)
        {
            if (this.canvas == null)
            {
                // Null also covers calls made before Start or after Stop.
                return null;
            }
            return this.canvas.GetProperty(property, propertyValue);
        }
    }
}
