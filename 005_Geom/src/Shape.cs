/*
 * Base type for every shape. Transforms, Bounds(int), Distance, ClosestApproach and GetPath throw
 * NotImplementedException until a subclass overrides them. Area, Contains and Intersects fall back
 * on the polygon from GetPath, so a subclass gets these by supplying GetPath. SnapPoints defaults
 * to an empty list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Geom
{
	[DataContractAttribute]
	public class Shape
	{
		public virtual void Translate(Pnt delta) { throw new NotImplementedException(); }

		public virtual void Mirror() { throw new NotImplementedException(); }

		public virtual void Rotate(double angle) { throw new NotImplementedException(); }

		public virtual void Scale(double sx, double sy) { throw new NotImplementedException(); }

		public virtual Rct Bounds(int margin) { throw new NotImplementedException(); }

		/// <summary>
		/// Routes through the margin overload, so subclasses override only Bounds(int).
		/// </summary>
		public Rct Bounds() { return Bounds(0); }

		public virtual int Distance(Shape obj2) { throw new NotImplementedException(); }

		public virtual Seg ClosestApproach(Shape obj2) { throw new NotImplementedException(); }

		public virtual List<Pnt> SnapPoints() { return new List<Pnt>(); }

		public virtual Poly GetPath() { throw new NotImplementedException(); }

		public virtual double Area()
		{
			return GetPath().Area();
		}

		public virtual Boolean Contains(Shape shape)
		{
			return GetPath().Contains(shape);
		}

		public virtual Boolean Intersects(Shape shape)
		{
			return GetPath().Intersects(shape);
		}
	}
}
