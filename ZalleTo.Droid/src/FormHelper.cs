/*
 * Checks a form's text fields against rules for each field and shows or hides each rule's error
 * view. FormHelper.Validate first hides every error view and its parent through Clear. It then
 * asks each FormField to check its text against its ValidationRules, and a failing rule makes its
 * own error view and that view's parent visible. Every field and every rule is checked with no
 * early exit, so all failing messages show at once.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.App;
using Android.Widget;

namespace ZalleTo.Droid
{
	public class FormHelper
	{
		List<FormField> fields;

		public FormHelper(List<FormField> _fields) {
			fields = _fields;
		}
			
		public bool Validate() {
			Clear();

			bool valid = true;
			foreach (FormField field in fields) {
				if (!field.Validate()) {
					valid = false;
				} 
			}
			return valid;
		}

		public void ShowError(View v) {
			if (v == null) { return; }
            if (v.Context == null || v.Parent == null) { return; }
			(v.Context as Activity).RunOnUiThread(() =>
			{
                v.Visibility = ViewStates.Visible;
                (v.Parent as View).Visibility = ViewStates.Visible;
			});
		}

		public void Clear() {
			foreach (FormField field in fields) {
				foreach (ValidationRule rule in field.rules) {
					rule.errorView.Visibility = ViewStates.Gone;
					(rule.errorView.Parent as View).Visibility = ViewStates.Gone;
				}
			}
		}
	}

	public class FormField {
		public View view;
		public List<ValidationRule> rules;

		public FormField (View _view, List<ValidationRule> _rules) {
			view = _view;
			rules = _rules;
		}

		public bool Validate() {
			bool valid = true;
			foreach (ValidationRule rule in rules) {
				if (!rule.Validate(GetText())) {
					valid = false;
				}
			}
			return valid;
		}

		string GetText() {
			// The view must be an EditText: any other view gives null from the cast, and reading
			// Text then throws.
			return (view as EditText).Text;
		}
	}

	public class ValidationRule {
		ValidationType type;
		public View errorView;

		public ValidationRule (ValidationType _type, View _view) {
			type = _type;
			errorView = _view;
		}

		public bool Validate (string value) {
			bool valid = true;

			switch (type) {
				case ValidationType.Empty: valid = !String.IsNullOrWhiteSpace(value); break;
				case ValidationType.Email: valid = AndroidHelper.IsEmail(value); break;
				case ValidationType.Password: valid = AndroidHelper.IsPassword(value); break;
				// Any type without a case passes.
				default: valid = true; break;
			}

			if (!valid) {
                (errorView.Parent as View).Visibility = ViewStates.Visible;
                errorView.Visibility = ViewStates.Visible;
			}

			return valid;
		}
	}

}
