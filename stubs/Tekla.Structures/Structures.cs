// Stand-in for the CAD program's Open API (Tekla.Structures): the current user and object IDs.
using System;

namespace Tekla.Structures
{
    public static class TeklaStructuresInfo
    {
        public static string GetCurrentUser() => Environment.UserName;
    }

    public class Identifier
    {
        public int ID;

        public Identifier(int id = 0) => ID = id;
    }
}
