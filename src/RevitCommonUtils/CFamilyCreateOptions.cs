namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// face based family component creation options
    /// </summary>
    public class CFamilyCreateOptions
    {
        /// <summary>
        /// Electrical connector can be added to  / removed from  family instance during subscription
        /// </summary>
        public bool connectorsOnDemandAdd;
        /// <summary>
        /// There are some required parameters like "DMIW_ConFamny", etc. for face based connectors
        /// </summary>
        public bool connectorsHasPositionParams;
        /// <summary>
        /// Connector default rotation check
        /// </summary>
        public bool connectorsRotationCheck;
    };

}
