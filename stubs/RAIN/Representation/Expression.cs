// Stand-in for RAIN's Expression: a constant or a working-memory variable; written for this project's headless build.
using RAIN.Core;

namespace RAIN.Representation
{
	public class Expression
	{
		/// <summary>The working-memory variable the expression reads (and that actions write by its name).</summary>
		public string VariableName = "";
		/// <summary>The constant, used when VariableName is empty.</summary>
		public object Value;

		public Expression() { }

		public static Expression Variable(string name) { return new Expression { VariableName = name }; }

		public static Expression Constant(object value) { return new Expression { Value = value }; }

		public bool IsVariable { get { return !string.IsNullOrEmpty(VariableName); } }

		/// <summary>The variable's value from working memory, or the constant, as T; default(T) for an empty expression.</summary>
		public T Evaluate<T>(float deltaTime, WorkingMemory workingMemory)
		{
			if (IsVariable) return workingMemory != null ? workingMemory.GetItem<T>(VariableName) : default(T);
			return WorkingMemory.Convert<T>(Value);
		}

		internal Expression Copy() { return new Expression { VariableName = VariableName, Value = Value }; }

		public override string ToString() { return IsVariable ? VariableName : (Value != null ? Value.ToString() : ""); }
	}
}
