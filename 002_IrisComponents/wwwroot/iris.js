// Iris globals: the start-up splash that Home hides, and the browser's time zone for BrowserTimeProvider.
window.irisSplash = { hide: () => document.getElementById('iris-splash')?.remove() };
window.irisTime = { zone: () => Intl.DateTimeFormat().resolvedOptions().timeZone };
