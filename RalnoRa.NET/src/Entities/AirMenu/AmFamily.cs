/*
 * Marks a family node in an AmRelation tree, adding no members.
 */
namespace RalnoRa.Entities.AirMenu
{
    public class AmFamily : AmRelation
    {
        public AmFamily()
        {
        }
    }
}
