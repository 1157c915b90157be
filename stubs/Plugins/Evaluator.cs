// Stand-in for the console's C# back end, Mono.CSharp.Evaluator, handing on to the C# scripting package; the
// session (variables, usings) carries over from one call to the next.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Scripting;

namespace Mono.CSharp
{
	public static class Evaluator
	{
		// What a snippet sees besides its own variables: the slot its value goes to.
		public class Session
		{
			public object _value;
			public bool _valueSet;
			public void _SetValue(object v) { _value = v; _valueSet = true; }
		}

		static List<Assembly> s_Refs = null;
		static Session s_Session = new Session();
		static ScriptState<object> s_State = null;

		public static void Init(string[] args)
		{
			s_Refs = new List<Assembly>();
			s_State = null;
		}

		public static void ReferenceAssembly(Assembly asm)
		{
			if (s_Refs == null) s_Refs = new List<Assembly>();
			if (!asm.IsDynamic && asm.Location.Length > 0 && !s_Refs.Contains(asm)) s_Refs.Add(asm);
		}

		// Runs statements; false when they don't compile (the session is then unchanged).
		public static bool Run(string code)
		{
			object result;
			bool result_set;
			try { return Evaluate(code, out result, out result_set) == null; }
			catch (CompilationErrorException) { return false; }
		}

		// Returns the input back when it is not complete yet, else null after running it. An expression that is
		// no statement on its own (e.g. "1+2", with or without its ';') gives its value as the result.
		public static string Evaluate(string input, out object result, out bool result_set)
		{
			result = null;
			result_set = false;
			CSharpParseOptions opts = new CSharpParseOptions(kind: SourceCodeKind.Script);
			SyntaxTree tree = CSharpSyntaxTree.ParseText(input, opts);
			if (!SyntaxFactory.IsCompleteSubmission(tree)) return input;

			// a statement call ended by the line gets its ';'
			string code = input;
			IEnumerable<ExpressionStatementSyntax> stmts = tree.GetRoot().DescendantNodes()
				.OfType<GlobalStatementSyntax>().Select(g => g.Statement).OfType<ExpressionStatementSyntax>();
			foreach (ExpressionStatementSyntax s in stmts.OrderByDescending(s => s.SpanStart))
			{
				string text = _IsStatement(s.Expression) ? s.Expression + ";" : "_SetValue(" + s.Expression + ");";
				code = code.Substring(0, s.SpanStart) + text + code.Substring(s.Span.End);
			}

			if (s_Refs == null)
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) ReferenceAssembly(asm);
			ScriptOptions so = ScriptOptions.Default.AddReferences(s_Refs);
			s_Session._valueSet = false;
			s_State = s_State == null
				? CSharpScript.RunAsync(code, so, s_Session, typeof(Session)).GetAwaiter().GetResult()
				: s_State.ContinueWithAsync(code, so).GetAwaiter().GetResult();
			result = s_Session._value;
			result_set = s_Session._valueSet;
			s_Session._value = null;
			return null;
		}

		static bool _IsStatement(ExpressionSyntax e)
		{
			return e is AssignmentExpressionSyntax || e is InvocationExpressionSyntax || e is AwaitExpressionSyntax
				|| e is ObjectCreationExpressionSyntax || e.IsKind(SyntaxKind.PreIncrementExpression)
				|| e.IsKind(SyntaxKind.PreDecrementExpression) || e.IsKind(SyntaxKind.PostIncrementExpression)
				|| e.IsKind(SyntaxKind.PostDecrementExpression);
		}
	}
}
