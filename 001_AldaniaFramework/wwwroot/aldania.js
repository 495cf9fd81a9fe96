// Aldania.Framework's JS module: the functions its components import and the icon painter.

// Icons: MudIcon renders "material-symbols-rounded/<name>" as <span class="material-symbols-rounded">name</span>;
// the stylesheet masks that span with the SVG of the same name, which this sets as --mf-icon.
const iconBase = new URL('material-symbols-rounded/', import.meta.url).href;
let iconFrame = 0;
function paintIcons() {
	iconFrame = 0;
	for (const el of document.querySelectorAll('.material-symbols-rounded')) {
		const url = `url("${iconBase}${el.textContent.trim()}.svg")`;
		if (el.style.getPropertyValue('--mf-icon') !== url) el.style.setProperty('--mf-icon', url);
	}
}
new MutationObserver(() => iconFrame ||= requestAnimationFrame(paintIcons))
	.observe(document.documentElement, { subtree: true, childList: true, characterData: true, attributes: true, attributeFilter: ['class', 'style'] });
paintIcons();

// Clipboard (MtCopyButton): a click inside the registered element copies its text and reports OnCopyResult(bool).
const clipboards = new Map();
export function registerClipboard(elementId, text, dotNetRef) {
	const el = document.getElementById(elementId);
	if (!el) return;
	const entry = clipboards.get(elementId) ?? { el, onClick: null };
	entry.text = text;
	entry.ref = dotNetRef;
	if (!entry.onClick) {
		entry.onClick = async () => {
			let ok = true;
			try { await navigator.clipboard.writeText(entry.text); } catch { ok = false; }
			await entry.ref.invokeMethodAsync('OnCopyResult', ok);
		};
		el.addEventListener('click', entry.onClick);
	}
	clipboards.set(elementId, entry);
}
export function unregisterClipboard(elementId) {
	const entry = clipboards.get(elementId);
	if (entry) entry.el.removeEventListener('click', entry.onClick);
	clipboards.delete(elementId);
}

// Drawer resizer (AppContextDrawer): dragging the handle sets the drawer width between min and max.
let resizerDown = null;
export function initializeDrawerResizer(handleSelector, drawerSelector, minWidth, maxWidth) {
	teardownDrawerResizer();
	resizerDown = e => {
		const handle = e.target.closest?.(handleSelector);
		const drawer = handle?.closest(drawerSelector) ?? (handle && document.querySelector(drawerSelector));
		if (!drawer) return;
		e.preventDefault();
		const left = drawer.getBoundingClientRect().left;
		const move = m => {
			const width = Math.min(maxWidth, Math.max(minWidth, m.clientX - left)) + 'px';
			(drawer.closest('.mud-layout') ?? document.documentElement).style.setProperty('--mud-drawer-width-left', width);
			drawer.style.setProperty('--mud-drawer-width', width);
		};
		const up = () => { document.removeEventListener('mousemove', move); document.removeEventListener('mouseup', up); };
		document.addEventListener('mousemove', move);
		document.addEventListener('mouseup', up);
	};
	document.addEventListener('mousedown', resizerDown);
}
export function teardownDrawerResizer() {
	if (resizerDown) document.removeEventListener('mousedown', resizerDown);
	resizerDown = null;
}

// Scroll spy (SettingsPanel): reports UpdateActiveSection(id) for the last section whose top has reached the content's top.
let spy = null;
export function setupScrollSpy(contentElement, dotNetRef, sectionIds) {
	teardownScrollSpy();
	let active = null;
	const onScroll = () => {
		const top = contentElement.getBoundingClientRect().top + 8;
		let current = null;
		for (const id of sectionIds) {
			const section = document.getElementById('section-' + id);
			if (section && (current === null || section.getBoundingClientRect().top <= top)) current = id;
		}
		if (current !== null && current !== active) {
			active = current;
			dotNetRef.invokeMethodAsync('UpdateActiveSection', current);
		}
	};
	document.addEventListener('scroll', onScroll, true);
	spy = onScroll;
}
export function scrollToSection(sectionId) {
	document.getElementById('section-' + sectionId)?.scrollIntoView({ behavior: 'smooth', block: 'start' });
}
export function teardownScrollSpy() {
	if (spy) document.removeEventListener('scroll', spy, true);
	spy = null;
}

// Scroll subscriptions (HorizontalVirtualizer, VirtualizeGrid): one callback per animation frame.
const scrollSubscriptions = new Map();
let nextSubscriptionId = 0;
function subscribe(element, report) {
	let frame = 0;
	const onScroll = () => frame ||= requestAnimationFrame(() => { frame = 0; report(); });
	element.addEventListener('scroll', onScroll, { passive: true });
	scrollSubscriptions.set(nextSubscriptionId, { element, onScroll });
	return nextSubscriptionId++;
}
export function subscribeToScroll(element, dotNetRef, horizontal) {
	return subscribe(element, () => dotNetRef.invokeMethodAsync('OnScrollPositionChanged', horizontal ? element.scrollLeft : element.scrollTop));
}
export function subscribeToScroll2D(element, dotNetRef) {
	return subscribe(element, () => dotNetRef.invokeMethodAsync('OnScrollPositionChanged2D', element.scrollLeft, element.scrollTop));
}
export function unsubscribeFromScroll(id) {
	const subscription = scrollSubscriptions.get(id);
	if (subscription) subscription.element.removeEventListener('scroll', subscription.onScroll);
	scrollSubscriptions.delete(id);
}

// JS guards (JsGuard): resolves true once a page script has added the name to window.aldaniaReady (a Set), false after the timeout.
export function waitForJsDependency(name, timeoutMs) {
	const end = Date.now() + timeoutMs;
	return new Promise(resolve => (function poll() {
		if (window.aldaniaReady?.has(name)) resolve(true);
		else if (Date.now() > end) resolve(false);
		else setTimeout(poll, 50);
	})());
}
