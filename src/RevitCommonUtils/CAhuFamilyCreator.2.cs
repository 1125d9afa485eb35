using System.Text;

namespace Welvidor.RevitCommonUtils
{
    public partial class CAhuFamilyCreator
    {
        /// <summary>
        /// The system of a unit connection, as systemTypeStringToInt numbers its name.
        /// </summary>
        public enum EnSystemType
        {
            enSUPPLY = 51,
            enEXTRACT = 52,
            enOUTDOOR = 53,
            enEXHAUST = 54
        }

        /// <summary>
        /// The kind of device a type's magiPartTypeId names. A type without the parameter reads 0, so
        /// neither kind is 0: such a device counts as plain equipment.
        /// </summary>
        public enum EnDeviveType
        {
            enTERMINAL = 1,
            enGRID = 2
        }

        /// <summary>
        /// The text of a gm_model element: the nNodes nodes as "x,y,z", then the triangles as three
        /// node indices "i,j,k", all separated by spaces. False when the model lacks the arrays its
        /// counts promise.
        /// </summary>
        private static unsafe bool gmModelToString(CGmModel gmModel, ref string gmString)
        {
            StringBuilder text;
            int i;

            if ((gmModel.nNodes > 0 && gmModel.nodes == null) || (gmModel.nTriangles > 0 && gmModel.triangles == null))
                return false;

            text = new StringBuilder();
            for (i = 0; i < gmModel.nNodes; i++)
                text.Append(convertPointToString(gmModel.nodes + i)).Append(' ');
            for (i = 0; i < gmModel.nTriangles; i++)
                text.Append(gmModel.triangles[3 * i]).Append(',').Append(gmModel.triangles[3 * i + 1]).Append(',').Append(gmModel.triangles[3 * i + 2]).Append(' ');
            gmString = text.ToString().TrimEnd();
            return true;
        }
    }
}
