# Writes src/Resources/Resource.designer.cs: the ids of the head's own resources (Resources/drawable, layout,
# values/styles.xml), as Xamarin.Android's generated designer carries them. Run after adding a resource:
#     python3 tools/resource_designer.py src
import os, re, sys
root = sys.argv[1]
res = os.path.join(root, 'Resources')
types = {'Drawable': (0x7f07, set()), 'Id': (0x7f08, set()), 'Layout': (0x7f0b, set()), 'Style': (0x7f0f, set())}
for f in os.listdir(os.path.join(res, 'drawable')):
    types['Drawable'][1].add(os.path.splitext(f)[0].split('.')[0])
for f in os.listdir(os.path.join(res, 'layout')):
    types['Layout'][1].add(os.path.splitext(f)[0])
    for m in re.findall(r'@\+id/(\w+)', open(os.path.join(res, 'layout', f)).read()):
        types['Id'][1].add(m)
for m in re.findall(r'<style name="([\w.]+)"', open(os.path.join(res, 'values', 'styles.xml')).read()):
    types['Style'][1].add(m.replace('.', '_'))
out = ['#pragma warning disable 1591', '', '// The ids of the head\'s own resources (Resources/drawable, layout, values), as the generated', '// designer file carries them. Resource.StyleableAndXml.Designer.cs holds the other pieces (Styleable, Xml); the Style', '// piece of Resource.StyleConstructors.Designer.cs (left out of the build: it repeats the class attribute) stands here.', 'namespace Evsavik.Droid', '{', '    public partial class Resource', '    {']
first = True
for name in ['Drawable', 'Id', 'Layout', 'Style']:
    base, names = types[name]
    if not first:
        out.append('')
    first = False
    out += ['        public partial class %s' % name, '        {', '            static %s()' % name, '            {', '                global::Android.Runtime.ResourceIdManager.UpdateIdValues();', '            }', '', '            private %s()' % name, '            {', '            }', '']
    for i, n in enumerate(sorted(names)):
        if i:
            out.append('')
        out.append('            // aapt resource value: 0x%X' % ((base << 16) + i))
        out.append('            public const int %s%s = %d;' % ('@' if n in ('checked', 'unchecked') else '', n, (base << 16) + i))
    out += ['        }']
out += ['    }', '}', '', '#pragma warning restore 1591', '']
open(os.path.join(res, 'Resource.designer.cs'), 'w').write('\n'.join(out))
