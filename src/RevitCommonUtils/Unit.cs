namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// Unit conversion of product data: the database gives millimetres, Revit keeps feet.
    /// </summary>
    public class Unit
    {
        public double mmTofeet(double mm)
        {
            return CQmdToRfaUtils.MmToFeet(mm);
        }
    }
}
