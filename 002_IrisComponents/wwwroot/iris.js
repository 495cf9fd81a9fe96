// Iris globals: the start-up splash that Home hides, the browser's time zone for BrowserTimeProvider, and whether
// the tab has an earlier page of the app (Blazor numbers the entries of the app's own navigations in history.state._index).
window.irisSplash = { hide: () => document.getElementById('iris-splash')?.remove() };
window.irisTime = { zone: () => Intl.DateTimeFormat().resolvedOptions().timeZone };
window.irisHistory = { hasEarlierPage: () => (history.state?._index ?? 0) > 0 };
