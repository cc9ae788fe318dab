/*
 * Holds a list of DirectX drawable objects and a public RemapSuggested flag; assigning Shapes
 * stores a filtered copy with null entries removed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using Framework;
using static Framework.CadFramework;
using MelriRex.View;
using WpfDX;

namespace MelriRex.DXView
{
    class Prims
    {
        List<DXObject> shapes;
        public bool RemapSuggested = false;

        public List<DXObject> Shapes
        {
            get { return shapes; }
            set
            {
                shapes = value.FindAll(x => !ReferenceEquals(x, null));
            }
        }

        static Predicate<DXObject> ft;
    }
}
