/*
 * Adds a MethodInfo extension that binds the method to the given target object as a delegate of
 * the requested type.
 */
using System;
using System.Xml.Linq;
using System.Reflection;
using MiveNix.Core;
using MiveNix.Util;
using Microsoft.Xna.Framework.Graphics;

namespace MiveNix {
    public static class Extensions {
        public static Delegate CreateDelegate(this MethodInfo method, Type type, object context) {
            return Delegate.CreateDelegate (type, context, method);
        }
    }
}
