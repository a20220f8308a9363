using System;
using Jint;

namespace Suite.Infrastructure.Helpers
{
    /// <summary>
    /// Evaluates the expression of an expression calibration, a JavaScript expression in x such as
    /// "2 * x + Math.pow(x, 2)", where x is the raw signal.
    /// </summary>
    public class ExpressionCalibrationHelper
    {
        public double ApplyExpression(string expression, double x)
        {
            return new Engine().SetValue("x", x).Evaluate(expression).AsNumber();
        }

        /// <summary>
        /// True when the expression gives a number for a signal.
        /// </summary>
        public bool VerifyExpression(string expression)
        {
            try
            {
                return !double.IsNaN(ApplyExpression(expression, 1));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
