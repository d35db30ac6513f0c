/*
 * Evaluates text conditions such as "score >= 10 && lives > 0" against integer getters registered
 * by key. AddEvaluation fills a dictionary of Func<int>. Evaluate splits the expression into
 * clauses, looks up each key, calls its getter at that moment and compares the result with the
 * literal. Every clause must hold, and an unknown key or operator throws.
 */
using System;
using System.Collections.Generic;

namespace Framework.Events
{
    public class StateRulerService
    {
        private const string COMPARER_LESS = "<";
        private const string COMPARER_LESS_OR_EQUAL = "<=";
        private const string COMPARER_HIGHER = ">";
        private const string COMPARER_HIGHER_OR_EQUAL = ">=";
        private const string COMPARER_EQUAL = "==";
        private const string COMPARER_NOT_EQUAL = "!=";
        /// <summary>
        /// Keyed getters, each called anew on every Evaluate, so results follow live state rather
        /// than a stored snapshot.
        /// </summary>
        private Dictionary<string, Func<int>> _evaluationFunctions = new Dictionary<string, Func<int>>();

        /// <summary>
        /// Clauses are checked left to right, and the first false one returns false at once, so
        /// later getters are not called. Example: score=12 and lives=0 make the first clause true
        /// and the second false, so the result is false.
        /// </summary>
        public bool Evaluate(string expression)
        {
            var andEvaluations = expression.Split(" && ");
            bool result = false;
            foreach (var evaluation in andEvaluations)
            {
                // Tokens must be split by single spaces into key, operator and integer; int.Parse
                // throws on a non-numeric third token.
                var keyComparerValue = evaluation.Split(' ');
                Func<int> evaluationFunction;
                if (_evaluationFunctions.TryGetValue(keyComparerValue[0], out evaluationFunction))
                {
                    var numericValue = int.Parse(keyComparerValue[2]);
                    var comparer = keyComparerValue[1];

                    if (comparer == COMPARER_LESS)
                    {
                        result = evaluationFunction() < numericValue; 
                    }
                    else if (comparer == COMPARER_LESS_OR_EQUAL)
                    {
                        result = evaluationFunction() <= numericValue;
                    }
                    else if (comparer == COMPARER_HIGHER)
                    {
                        result = evaluationFunction() > numericValue; 
                    }
                    else if (comparer == COMPARER_HIGHER_OR_EQUAL)
                    {
                        result = evaluationFunction() >= numericValue;
                    }
                    else if (comparer == COMPARER_EQUAL)
                    {
                        result = evaluationFunction() == numericValue; 
                    }
                    else if (comparer == COMPARER_NOT_EQUAL)
                    {
                        result = evaluationFunction() != numericValue; 
                    }
                    else
                    {
                        throw new NotImplementedException("Wrong Comparer: " + comparer);
                    }

                    if (!result)
                        return false;
                }
                else
                {
                    throw new NotImplementedException("Wrong Function Name: " + keyComparerValue[0]);
                }
            }

            return result;
        }

        public void AddEvaluation(string key, Func<int> func)
        {
            // Indexer assignment replaces any getter already stored under the same key instead of
            // throwing.
            _evaluationFunctions[key] = func;
        }
    }
}
