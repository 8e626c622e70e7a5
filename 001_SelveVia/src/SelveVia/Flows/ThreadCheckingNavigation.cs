/*
 * Wraps another INavigation, set through ActualImplementation, and forwards each call to it after
 * checks. Most members first run EnsureUIThread, and null page arguments are reported to metric
 * reporting as critical. Pops clear the BindingContext of the pages being removed, except
 * ListViewPage pages on pop-to-root. On Android, pops and modal pushes run without animation and
 * pushed pages get no back button. ActualImplementation must be set before any member is used.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelveVia.Interfaces;
using SelveVia.MetricReporting;
using SelveVia.Pages;
using Xamarin.Forms;

namespace SelveVia.Flows {
	public class ThreadCheckingNavigation : INavigation {
		public INavigation ActualImplementation { get; set; }

		/// <summary>
		/// Reading either stack runs the UI thread check, so the private helpers below that read
		/// them repeat it.
		/// </summary>
		public IReadOnlyList<Page> NavigationStack {
			get {
				Container.Get<IThreadManager>().EnsureUIThread();
				return ActualImplementation.NavigationStack;
				}
		}

		public IReadOnlyList<Page> ModalStack {
			get {
				Container.Get<IThreadManager>().EnsureUIThread();
				return ActualImplementation.ModalStack;
			}
		}

		/// <summary>
		/// A null argument is reported but not thrown, and the call still goes through. When both
		/// are null only the "before" exception is reported, as it replaces the first.
		/// </summary>
		public void InsertPageBefore(Page page, Page before) {
			NullReferenceException nullReferenceException = null;
			if(page == null) {
				nullReferenceException = new NullReferenceException("page");
			}
			if(before == null) {
				nullReferenceException = new NullReferenceException("before");
			}
			if(nullReferenceException != null) {
				Container.Get<IMetricReporting>().Report(nullReferenceException, SelveViaSeverity.Critical);
			}
			Container.Get<IThreadManager>().EnsureUIThread();
			ActualImplementation.InsertPageBefore(page, before);
		}

		public Task<Page> PopAsync() {
			return PopAsync(animated: true);
		}

		/// <summary>
		/// Android always pops without animation whatever animated says; other platforms honour it.
		/// The top page's binding is cleared before the pop.
		/// </summary>
		public Task<Page> PopAsync(bool animated) {
			Container.Get<IThreadManager>().EnsureUIThread();
			RemoveRegularNavPageBinding();
			if(Container.Get<IDevice>().OperatingSystem == "Android") {
				return ActualImplementation.PopAsync(animated: false);
			}
			return ActualImplementation.PopAsync(animated: animated);
		}

		public Task<Page> PopModalAsync() {
			return PopModalAsync(animated: true);
		}

		public Task<Page> PopModalAsync(bool animated) {
			Container.Get<IThreadManager>().EnsureUIThread();
			RemoveModalNavPageBinding();
			if(Container.Get<IDevice>().OperatingSystem == "Android") {
				return ActualImplementation.PopModalAsync(animated: false);
			}
			return ActualImplementation.PopModalAsync(animated: animated);
		}

		public Task PopToRootAsync() {
			return PopToRootAsync(animated: true);
		}

		/// <summary>
		/// Android is not special-cased here, so animated is passed through on every platform.
		/// </summary>
		public Task PopToRootAsync(bool animated) {
			Container.Get<IThreadManager>().EnsureUIThread();
			RemoveAllNonRootPageBindings();
			return ActualImplementation.PopToRootAsync(animated: animated);
		}

		public Task PushAsync(Page page) {
			return PushAsync(page: page, animated: true);
		}

		public Task PushAsync(Page page, bool animated) {
			NullReferenceException nullException = null;
			if(page == null) {
				nullException = new NullReferenceException("page");
			}
			if(nullException != null) {
				Container.Get<IMetricReporting>().Report(nullException, SelveViaSeverity.Critical);
			}
			if(Container.Get<IDevice>().OperatingSystem == "Android") {
				//android only ever has 1 bottom nav so we don't need to add the back buttons
				NavigationPage.SetHasBackButton(page, false);
			}

			return ActualImplementation.PushAsync(page: page, animated: animated);
		}

		public async Task PushModalAsync(Page page) {
			await PushModalAsync(page: page, animated: true);
		}

		public async Task PushModalAsync(Page page, bool animated) {
			NullReferenceException nullException = null;
			if(page == null) {
				nullException = new NullReferenceException("page");
			}
			if(nullException != null) {
				Container.Get<IMetricReporting>().Report(nullException, SelveViaSeverity.Critical);
			}
			Container.Get<IThreadManager>().EnsureUIThread();
			if(Container.Get<IDevice>().OperatingSystem == "Android") {
				//animated crashes on android. build 3.29.1.47 file not found crash?
				await ActualImplementation.PushModalAsync(page: page, animated: false);
			} else {
				await ActualImplementation.PushModalAsync(page: page, animated: animated);
			}
		}

		public void RemovePage(Page page) {
			NullReferenceException nullException = null;
			if(page == null) {
				nullException = new NullReferenceException("page");
			}
			if(nullException != null) {
				Container.Get<IMetricReporting>().Report(nullException, SelveViaSeverity.Critical);
			}
			Container.Get<IThreadManager>().EnsureUIThread();
			// The removed page is left with no view model before it leaves the stack.
			page.BindingContext = null;
			ActualImplementation.RemovePage(page);
		}

		/// <summary>
		/// Clears the top page's binding; any exception is swallowed so it can't stop the pop that
		/// follows.
		/// </summary>
		void RemoveRegularNavPageBinding() {
			var stack = NavigationStack;
			if(stack.Count > 0) {
				try {
					var page = stack[stack.Count - 1];
					if(page != null) {
						page.BindingContext = null;
					}
				} catch {
					//do nothing
				}
			}
		}

		/// <summary>
		/// Clears the top modal page's binding; an empty modal stack is left alone.
		/// </summary>
		void RemoveModalNavPageBinding() {
			if(ModalStack.Count > 0) {
				ModalStack[ModalStack.Count - 1].BindingContext = null;
			}
		}

		/// <summary>
		/// Starts at index 1 so the root, which stays after PopToRootAsync, keeps its binding, and
		/// ListViewPage pages are skipped too. With three pages on the stack, pages 1 and 2 are
		/// cleared.
		/// </summary>
		void RemoveAllNonRootPageBindings() {
			var stack = NavigationStack;
			if(stack.Count > 1) {
				for(int i = 1;i < stack.Count;i++) {
					var page = NavigationStack[i];
					if(!(page is ListViewPage)) {
						try {
							page.BindingContext = null;
						} catch(IndexOutOfRangeException) {
							//already removed :(
						}
					}

				}
			}
		}
	}
}
