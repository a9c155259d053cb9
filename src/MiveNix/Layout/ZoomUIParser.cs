/*
 * Builds a menu tree from XML: a page holds groups, a group holds items (buttons, images, text
 * flows), all tied to the screen layer and font given at construction. ParsePage, ParseGroup and
 * ParseItem each hand a "Placeholder" element to a shared helper, which either loads another XML
 * asset through the game's content manager or calls a named method on the context object. Each
 * child element passes through ShouldInclude, so trial and platform attributes can drop it before
 * parsing. Button "Pressed" handlers and placeholder generators are found by reflection on the
 * context object and bound to it as delegates.
 */
using System;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using MiveNix.Graphics;
using MiveNix.Screens;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MiveNix.Core;
using MiveNix.Util;
using static MiveNix.Util.Settings;

namespace MiveNix.Layout
{
    public class ZoomUIParser
    {
        public SpriteFont Font { get; private set; }

        /// <summary>
        /// Compared against each element's "Trial" attribute, so it must be set before parsing to
        /// pick the right variant.
        /// </summary>
        public bool IsTrialMode { get; set; }

        private ScreenLayer _screenLayer;

        internal ZoomUIParser(ScreenLayer layer, SpriteFont font, bool isTrialMode)
        {
            IsTrialMode = isTrialMode;
            _screenLayer = layer;
            Font = font;
        }

        /// <summary>
        /// Returns false when the "Trial" attribute disagrees with IsTrialMode, or when
        /// "PlatformExclude" names the running platform; an element with neither attribute is kept.
        /// </summary>
        private bool ShouldInclude(XElement element)
        {
            bool include = true;

            XAttribute xaTrial = element.Attribute("Trial");
            if (xaTrial != null)
            {
                // Boolean.Parse takes "true" or "false" in any casing and throws on anything else.
                bool trial = Boolean.Parse(xaTrial.Value);

                if ((trial && !IsTrialMode) || (!trial && IsTrialMode))
                    include = false;
            }

            PlatformServices platformServices = ServiceCache<PlatformServices>.Get(_screenLayer.Screen.ScreenManager.Game);

            XAttribute xaPlatformExclude = element.Attribute("PlatformExclude");
            if (xaPlatformExclude != null)
            {
                // A PlatformExclude value assigns include directly from the platform test, and a
                // value not listed here leaves include as it is.
                switch (xaPlatformExclude.Value)
                {
                    // The "WINDOWS" value also drops the element on iOS.
                    case "WINDOWS":
                        include = platformServices.Platform != RuntimePlatform.WINDOWS &&
                                    platformServices.Platform != RuntimePlatform.IOS;
                        break;
                    case "WINDOWS_PHONE":
                        include = platformServices.Platform != RuntimePlatform.WINDOWS_PHONE;
                        break;
                    case "ANDROID":
                        include = platformServices.Platform != RuntimePlatform.ANDROID;
                        break;
                    case "IOS":
                        include = platformServices.Platform != RuntimePlatform.IOS;
                        break;
                }
            }

            return include;
        }

        /// <summary>
        /// Requires a "Text" attribute on a non-placeholder page; a group element that parses to
        /// null (no surviving items) is left off the page.
        /// </summary>
        public Page ParsePage(XElement pageElement, object context)
        {
            if (pageElement.Name == "Placeholder")
                return ParsePlaceholder(pageElement, context, ParsePage);

            Page page = new Page(_screenLayer, pageElement.Attribute("Text").Value);
            HookUpTag(page, pageElement);

            foreach (XElement groupElement in pageElement.Elements())
            {
                if (!ShouldInclude(groupElement)) continue;

                Group group = ParseGroup(groupElement, context);

                if (group != null)
                    page.AddGroup(group);
            }

            return page;
        }

        /// <summary>
        /// Loads a whole page from a content asset, the same route a placeholder with a "Content"
        /// attribute takes.
        /// </summary>
        public Page ParsePageFromContent(string contentPath, object context)
        {
            return ParsePlaceholderContent(context, ParsePage, contentPath);
        }

        public Group ParseGroup(XElement groupElement, object context)
        {
            if (groupElement.Name == "Placeholder")
                return ParsePlaceholder(groupElement, context, ParseGroup);

            if (groupElement.Name != "Group")
                throw new Exception("Page must contain a Group");

            Group group = new Group(_screenLayer, Font);
            HookUpTag(group, groupElement);

            foreach (XElement itemElement in groupElement.Elements())
            {
                if (!ShouldInclude(itemElement)) continue;

                ItemBase item = ParseItem(itemElement, context);

                if (item != null)
                    group.AddItem(item);
            }

            // A group whose items were all filtered out comes back as null, and ParsePage skips
            // it.
            if (group.ItemCount <= 0) return null;

            XAttribute xaText = groupElement.Attribute("Text");
            if (xaText != null)
                group.Text = xaText.Value;

            return group;
        }

        /// <summary>
        /// Generic so one helper serves pages, groups and items; fnParse is the caller's own
        /// parser, so loaded content may nest further placeholders.
        /// </summary>
        private T ParsePlaceholder<T>(XElement element, object context,
            Func<XElement, object, T> fnParse) where T : Control
        {
            XAttribute content = element.Attribute("Content");

            if (content != null)
            {
                return ParsePlaceholderContent<T>(context, fnParse, content.Value);
            }
            else
            {
                // No "Method" attribute gives a null delegate; otherwise the named public
                // parameterless method on context builds the control.
                Func<T> fnGenerate = GetDelegate<Func<T>>("Method", element, context, false);
                return fnGenerate();
            }
        }

        private T ParsePlaceholderContent<T>(object context, Func<XElement, object, T> fnParse,
            string content)
            where T : Control
        {
            Stream stream = _screenLayer.Screen.ScreenManager.Game.Content.Load<Stream>(content);
            // The stream is rewound first so the XML reader starts at byte zero even if the loaded
            // stream was read before.
            stream.Seek(0, SeekOrigin.Begin);

            var xml = System.Xml.Linq.XDocument.Load(XmlReader.Create(stream));

            // An XDocument has a single root, so First() is that root element, parsed as if it
            // stood in place of the placeholder.
            return fnParse(xml.Elements().First(), context);
        }

        public ItemBase ParseItem(XElement itemElement, object eventContext)
        {
            if (itemElement.Name == "Placeholder")
                return ParsePlaceholder(itemElement, eventContext, ParseItem);

            ItemBase item = null;

            // The three button kinds share ParseButtonBase; any other element name throws.
            switch (itemElement.Name.ToString())
            {
                case "Button":
                case "SubPageButton":
                case "HyperlinkButton":
                    item = ParseButtonBase(itemElement, eventContext);
                    break;
                case "Image":
                    item = ParseImage(itemElement);
                    break;
                case "TextFlow":
                    item = ParseTextFlow(itemElement);
                    break;
                default:
                    throw new Exception();
            }

            HookUpTag(item, itemElement);

            return item;
        }

        private TextFlowItem ParseTextFlow(XElement itemElement)
        {
            // Only the first child element is handed to the TextFlowItem.
            return new TextFlowItem(_screenLayer, itemElement.Elements().First());
        }

        private ImageItem ParseImage(XElement itemElement)
        {
            Texture2D texture = _screenLayer.Screen.ScreenManager.Game.Content.Load<Texture2D>(
                                    itemElement.Attribute("Source").Value.Replace("\\\\", "\\"));

            Rectangle frameRect = texture.Bounds;
            // The origin is the texture centre, e.g. a 64x32 texture gets origin (32, 16).
            Frame frame = new Frame(texture, frameRect, new Vector2(frameRect.Width / 2.0f, frameRect.Height / 2.0f), SpriteEffects.None);

            ImageItem image = new ImageItem(_screenLayer, frame);
            XAttribute xaColor = itemElement.Attribute("Color");
            if (xaColor != null)
            {
                Color color = ParseColor(xaColor.Value);
                image.Image.Color = color;
            }

            return image;
        }

        private ButtonBase ParseButtonBase(XElement itemElement, object eventContext)
        {
            ButtonBase item = null;

            // Every button kind needs a "Text" attribute.
            var text = itemElement.Attribute("Text").Value;

            switch (itemElement.Name.ToString())
            {
                case "Button":
                    item = new ZoomUIButton(_screenLayer, text, Font);
                    break;
                case "HyperlinkButton":
                    var url = itemElement.Attribute("Url");
                    // A missing Url attribute gives an empty string.
                    item = new HyperlinkZoomUIButton(_screenLayer, text, url == null ? "" : url.Value, Font);
                    break;
                case "SubPageButton":
                    item = new SubPageButton(_screenLayer, text, Font);

                    // Only the first child element becomes the sub-page; a SubPageButton without
                    // children gets no SubPage.
                    if (itemElement.Elements().Count() > 0)
                        (item as SubPageButton).SubPage = ParsePage(itemElement.Elements().First(), eventContext);
                    break;
                default:
                    throw new Exception();
            }


            // hook up the event
            EventHandler handler = GetDelegate<EventHandler>("Pressed", itemElement, eventContext, true);
            
            if (handler != null)
                (item as ZoomUIButton).Pressed += handler;


            // parse out other attributes
            var xaIcon = itemElement.Attribute("Icon");
            if (xaIcon != null)
            {
                item.Icon = new Frame(_screenLayer.Screen.ScreenManager.Game.Content.Load<Texture2D>(
                                        xaIcon.Value.Replace("\\\\", "\\")));
            }

            var xaTextScale = itemElement.Attribute("TextScale");
            if (xaTextScale != null)
            {
                // Parsing with the invariant culture means "1.5" reads the same under every system
                // locale.
                float xTextScale = float.Parse(xaTextScale.Value, System.Globalization.CultureInfo.InvariantCulture);
                item.TextScale *= xTextScale;
                // Height scales with the text, e.g. a factor of 1.5 turns a 40-high button into
                // 60.
                item.Height *= xTextScale;
            }

            var xaIconColor = itemElement.Attribute("IconColor");
            if (xaIconColor != null)
            {
                Color color = ParseColor(xaIconColor.Value);
                item.IconColor = color;
            }

            return item;
        }

        private Color ParseColor(string color)
        {
            // Looks up a static property of Color by its exact name, e.g. "Red" gives Color.Red;
            // GetProperty matches case-sensitively.
            PropertyInfo propertyInfo = typeof(Color).GetProperty(color);
            if (propertyInfo == null)
            {
                throw new Exception("Invalid color: " + color);
            }
            return (Color)propertyInfo.GetValue(null, null);
        }

        private void HookUpTag(Element element, XElement xelement)
        {
            XAttribute xaTag = xelement.Attribute("Tag");
            if (xaTag != null)
            {
                element.Tag = xaTag.Value;
            }
        }

        /// <summary>
        /// With eventHandler true the method must take (object, EventArgs); otherwise it must take
        /// none. The delegate is bound to context, and a missing attribute gives null.
        /// </summary>
        private T GetDelegate<T>(string attribute, XElement element, object context, bool eventHandler)
            where T : class
        {
            T handler = default(T);
            var xaPressedFn = element.Attribute(attribute);
            
            if (xaPressedFn != null)
            {
                var mi = context.GetType().GetMethod(xaPressedFn.Value,
                    eventHandler ? new[] { typeof(object), typeof(EventArgs) } : new Type[0]);

                handler = mi.CreateDelegate(typeof(T), context) as T;
            }

            return handler;
        }
    }
}
