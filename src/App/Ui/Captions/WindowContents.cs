/*
 * Static helpers that gather contents, or their display titles, from every content window in a
 * container, skipping windows of other types. A title is FullTitle when that is non-empty, and
 * Title otherwise.
 */
using System;
using App.Ui.Rendering;
namespace App.Ui.Captions
{
internal class WindowContents
{
public static ContentList Contents(DockContainer container)
{
ContentList contents = new ContentList();
foreach(Window w in container.Windows)
{
ContentWindow cw = w as ContentWindow;
if (cw != null)
{
foreach(Content c in cw.Contents)
contents.Add(c);
}
}
return contents;
}
public static StringList GetContentNames(DockContainer container)
{
StringList titles = new StringList();
foreach(Window w in container.Windows)
{
ContentWindow cw = w as ContentWindow;
if (cw != null)
{
foreach(Content c in cw.Contents)
{
if ((c.FullTitle != null) && (c.FullTitle.Length > 0))
titles.Add(c.FullTitle);
else
titles.Add(c.Title);
}
}
}
return titles;
}
public static StringList GetContentNamesOrdered(DockContainer container, Content content)
{
StringList titles = new StringList();
foreach(Window w in container.Windows)
{
ContentWindow cw = w as ContentWindow;
if (cw != null)
{
// Contents of the window holding the given content go to the front, each inserted at index 0, so
// their order is reversed. For example, windows [a1,a2] and [b1,b2] with b1 given yield b2, b1,
// a1, a2.
if (cw.Contents.Contains(content))
{
foreach(Content c in cw.Contents)
{
if ((c.FullTitle != null) && (c.FullTitle.Length > 0))
titles.Insert(0, c.FullTitle);
else
titles.Insert(0, c.Title);
}
}
else
{
foreach(Content c in cw.Contents)
{
if ((c.FullTitle != null) && (c.FullTitle.Length > 0))
titles.Add(c.FullTitle);
else
titles.Add(c.Title);
}
}
}
}
return titles;
}
}
}
