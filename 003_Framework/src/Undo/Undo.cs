/*
 * Callback shapes that restore an old value, plus the contract for one undoable entry.
 */
namespace Framework.Undo
{
	public delegate void RollbackAction<in T>(T oldVal);

	public delegate void RollbackIndexedAction<in T>(int idx, T oldVal);

	public delegate void RollbackPropAction();


	public interface IUndo
	{
		void Undo();
		bool Ignore { get; }
	}
}
