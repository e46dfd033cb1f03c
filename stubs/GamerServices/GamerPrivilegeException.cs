// Stand-in for XNA's GamerPrivilegeException (a profile lacks an Xbox LIVE privilege), which MonoGame lacks.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException(string message) : base(message) { }
    }
}
