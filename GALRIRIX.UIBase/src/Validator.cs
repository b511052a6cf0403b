/*
 * Static helpers that walk the WPF logical tree from a given element to run binding validation
 * rules by hand, push or reload bound values, and create bindings in code. Each walk looks at the
 * element's locally set properties, acts on the data-bound ones, and then recurses into logical
 * children. Validation marks failing bindings invalid and returns false if any checked element in
 * the subtree failed.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace GALRIRIX.UIBase
{
	public sealed class Validator
	{
		#region Constructor

		/// <summary>
		/// Only static members are used; the private constructor prevents instances.
		/// </summary>
		private Validator()
		{
		}

		#endregion

		#region ValidateBindings

		public static bool ValidateBindings(DependencyObject parent)
		{
			bool mylock = true;
			// Disabled or hidden elements are exempt: failing bindings on them have their errors
			// cleared instead of marked, and their children are not visited.
			bool processValidationErrors = false;
			
			if (parent is ContentElement)
			{
				processValidationErrors = !(parent as ContentElement).IsEnabled;
			}
			

			if (parent is UIElement)
			{
				// For a UIElement, not being Visible also exempts it, while a ContentElement is
				// exempt only when disabled.
				processValidationErrors = !(parent as UIElement).IsEnabled || (parent as UIElement).Visibility != Visibility.Visible;
			}
			
			LocalValueEnumerator localValueEnumerator = parent.GetLocalValueEnumerator();
			while (localValueEnumerator.MoveNext())
			{
				LocalValueEntry entry = localValueEnumerator.Current;

				if (BindingOperations.IsDataBound(parent, entry.Property))
				{
					// Binding kinds other than a plain Binding return null here and are skipped.
					Binding binding = BindingOperations.GetBinding(parent, entry.Property);

					if (binding != null)
					{
						// Every rule runs even after one fails, so one property can get several
						// errors; rules see the current target value and a null culture.
						foreach (ValidationRule rule in binding.ValidationRules)
						{
							ValidationResult result = rule.Validate(parent.GetValue(entry.Property), null);
							if (!result.IsValid)
							{
								BindingExpression expressions = BindingOperations.GetBindingExpression(parent, entry.Property);

								if (processValidationErrors)
								{
									Validation.ClearInvalid(expressions);
								}
								else
								{
									Validation.MarkInvalid(expressions, new ValidationError(rule, expressions, result.ErrorContent, null));
									mylock = false;
								}
							}
						}
					}
				}
			}



			if (!processValidationErrors)
			{
				foreach (object objct in LogicalTreeHelper.GetChildren(parent))
				{
					// Any false child makes the result false, but the loop goes on so each invalid
					// control is still marked.
					if (objct is DependencyObject && !ValidateBindings(objct as DependencyObject))
					{
						mylock = false;
					}
				}
			}

			return mylock;
		}

		#endregion

		delegate void UpdateDelegate(BindingExpression e);
		/// <summary>
		/// Pushes every bound target value back to its source across the subtree, whether or not
		/// elements are enabled or visible.
		/// </summary>
		public static void UpdateBindingSources(DependencyObject parent)
		{
			UpdateBinding(parent, delegate(BindingExpression expression)
			{
				// The expression is null for binding kinds that are not a plain Binding, such as a
				// MultiBinding, so those are skipped.
				if (expression != null)
					expression.UpdateSource();
			}, delegate(DependencyObject o)
			{
				UpdateBindingSources(o);
			});
		}

		public static void UpdateBindingTargets(DependencyObject parent)
		{
			UpdateBinding(parent, delegate(BindingExpression expression)
			{
				if (expression != null)
					expression.UpdateTarget();
			}, delegate(DependencyObject o)
			{
				UpdateBindingTargets(o);
			});
		}

		delegate void UpdateBindingDelegate(DependencyObject parent);
		/// <summary>
		/// Shared walker: update acts on each bound property of this element, and updateBindings is
		/// called for each logical child, which is how both public methods recurse.
		/// </summary>
		private static void UpdateBinding(DependencyObject parent, UpdateDelegate update, UpdateBindingDelegate updateBindings)
		{
			LocalValueEnumerator localValueEnumerator = parent.GetLocalValueEnumerator();
			while (localValueEnumerator.MoveNext())
			{
				LocalValueEntry entry = localValueEnumerator.Current;

				if (BindingOperations.IsDataBound(parent, entry.Property))
				{
					BindingExpression expression = BindingOperations.GetBindingExpression(parent, entry.Property);
					update(expression);
				}
			}

			foreach (object objct in LogicalTreeHelper.GetChildren(parent))
			{
				if (objct is DependencyObject)
					updateBindings(objct as DependencyObject);
			}
		}

		// Verifica che ci sia l'errore nel componente specificato
		public static bool IsValidBindingControl(FrameworkElement ctrl, DependencyProperty prop)
		{
			// verifica solo controlli abilitati
			if (!ctrl.IsEnabled)
				return true;

			// Questo è per verificare l'errore di validazione sui controlli
			if (ctrl.GetBindingExpression(prop).ValidationError != null)
				return false;
			else
				return true;
		}

		public static void UpdateBindingSource(FrameworkElement ctrl, DependencyProperty prop)
		{
			ctrl.GetBindingExpression(prop).UpdateSource();
		}
		public static void UpdateBindingTarget(FrameworkElement ctrl, DependencyProperty prop)
		{
			ctrl.GetBindingExpression(prop).UpdateTarget();
		}

		#region SetBinding
		public static void SetBinding(DependencyObject dobject, 
			DependencyProperty dproperty,
			string propertypath,
			ValidationRule validationrule)
		{
			SetBinding(dobject, dproperty, propertypath, validationrule, BindingMode.Default);
		}

		/// <summary>
		/// With a null rule no binding is set at all.
		/// </summary>
		public static void SetBinding(DependencyObject dobject,
			DependencyProperty dproperty,
			string propertypath,
			ValidationRule validationrule,
			BindingMode mode)
		{
			if (validationrule != null)
				SetBinding(dobject, dproperty, propertypath, new ValidationRule[] { validationrule }, mode);
		}

		public static void SetBinding(DependencyObject dobject,
			DependencyProperty dproperty,
			string propertypath,
			ValidationRule[] validationRules,
			BindingMode mode)
		{
			Binding binding = new Binding();
			binding.Path = new PropertyPath(propertypath);
			binding.Mode = mode;
			// The source updates, and the rules run, on every change of the target value rather
			// than on focus loss.
			binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

			foreach (ValidationRule vr in validationRules)
			{
				binding.ValidationRules.Add(vr);
			}

			BindingOperations.SetBinding(dobject, dproperty, binding);
		}
		#endregion


		// log
		private static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(UIBase.Validator));
	}
}
