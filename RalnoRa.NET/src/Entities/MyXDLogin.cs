/*
 * Login request data: user name, password and a numeric application type, held as plain properties
 * with no checks.
 */
namespace RalnoRa.Entities
{
    public class MyXDLogin
    {
        private string user;
        private string pass;
        private int appType;

      

        public string User { get => user; set => user = value; }
        public string Pass { get => pass; set => pass = value; }
        public int AppType { get => appType; set => appType = value; }
    }
}
