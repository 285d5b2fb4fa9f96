// Stands in for Badge.Plugin (the app icon's badge number): the phone's launcher is not here, so the
// stand-in keeps the number that the app sets, for the host screen or a test to read.
using Badge.Plugin.Abstractions;

namespace Badge.Plugin
{
    public static class CrossBadge
    {
        static readonly BadgeImplementation implementation = new BadgeImplementation();

        public static IBadge Current => implementation;
    }

    public class BadgeImplementation : IBadge
    {
        /// <summary>The number shown on the app icon; 0 is no badge.</summary>
        public int Count { get; private set; }

        public void ClearBadge()
        {
            Count = 0;
        }

        public void SetBadge(int badgeNumber)
        {
            Count = badgeNumber;
        }
    }
}

namespace Badge.Plugin.Abstractions
{
    public interface IBadge
    {
        int Count { get; }
        void ClearBadge();
        void SetBadge(int badgeNumber);
    }
}
