using System;

namespace LiteView2Showcase.Engine
{
    // One line of the event strip: a call or message crossing between the host and the page.
    internal sealed class Crossing
    {
        public bool AppToWeb;
        public string Name;
        public string Detail;
        public string Control;
        /// <summary>
        /// Stamped with local time when the object is created, not when the event fired.
        /// </summary>
        public DateTime Time = DateTime.Now;
    }
}
