namespace TeltaBex
{
    /// <summary>
    /// The shooting mini-game's state: whether the player holds the battery's fire button
    /// (Battery sets it on pointer down and clears it on pointer up).
    /// </summary>
    public class ShootVegetableClientMgr
    {
        private static bool isShooting = false;

        public static bool IsShooting
        {
            get { return isShooting; }
        }

        public static void SetShooting(bool shooting)
        {
            isShooting = shooting;
        }
    }
}
