/*
 * Holds a database object, an integer index and an optional point, all set together by its
 * constructor.
 */
using Framework.CadObject;
using Geom;

namespace Router {
    public class WireChange {
        public DbBase Obj;
        public int Idx;
        public Pnt Val;

        public WireChange(DbBase obj, int idx, Pnt val = null) {
            Obj = obj;
            Idx = idx;
            Val = val;
        }
    }
}
