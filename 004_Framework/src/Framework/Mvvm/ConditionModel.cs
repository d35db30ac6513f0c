/*
 * Model carrying the two one-shot flags that ConditionVMBinder raises around change notifications.
 */
using Framework.Common.Mvvm;
using System;

namespace Framework.Mvvm
{
	public class ConditionModel : ObservableModel
	{
        public Boolean Negative_Trigger { get; internal set; }

		public Boolean Positive_Trigger { get; internal set; }
	}
}
