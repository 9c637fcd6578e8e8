namespace TELVEVIO.LC.Device.Interfaces
{
    public static class ConstDefs
    {
        /// <summary>
        /// Attribute ids of the Identity object.
        /// </summary>
        public static class IdentityIDs
        {
            public const int AssignedName = 15;
        }
    }
}
