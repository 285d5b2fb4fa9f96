#!/usr/bin/env python3
"""Makes Resources/Resource.designer.cs (the Resource class of numeric ids) with aapt, as the Android build
would: `apt-get install aapt`, then run this from anywhere. aapt needs the framework's attributes; a small
framework package declaring the android: attributes the layouts use stands in for android.jar."""
import os, re, shutil, subprocess, tempfile

HERE = os.path.dirname(os.path.abspath(__file__))
ROOT = os.path.dirname(HERE)
NAMESPACE = "VELTEVEX.PelvoTia.Mobile.Droid"
FRAMEWORK_ATTRS = """<resources>
  <attr name="id" format="reference"/>
  <attr name="layout_width" format="dimension"><enum name="match_parent" value="-1"/><enum name="wrap_content" value="-2"/></attr>
  <attr name="layout_height" format="dimension"><enum name="match_parent" value="-1"/><enum name="wrap_content" value="-2"/></attr>
  <attr name="orientation"><enum name="horizontal" value="0"/><enum name="vertical" value="1"/></attr>
  <public type="attr" name="orientation" id="0x010100c4"/>
  <public type="attr" name="id" id="0x010100d0"/>
  <public type="attr" name="layout_width" id="0x010100f4"/>
  <public type="attr" name="layout_height" id="0x010100f5"/>
</resources>"""

with tempfile.TemporaryDirectory() as tmp:
    fw = os.path.join(tmp, "fw")
    os.makedirs(os.path.join(fw, "res", "values"))
    open(os.path.join(fw, "AndroidManifest.xml"), "w").write(
        '<manifest xmlns:android="http://schemas.android.com/apk/res/android" package="android"/>')
    open(os.path.join(fw, "res", "values", "attrs.xml"), "w").write(FRAMEWORK_ATTRS)
    subprocess.run(["aapt", "package", "-f", "-x", "-M", os.path.join(fw, "AndroidManifest.xml"),
                    "-S", os.path.join(fw, "res"), "-F", os.path.join(tmp, "fw.apk")], check=True)
    # aapt takes lower-case file names only; the C# names keep the files' own case, as in Xamarin.Android.
    names = {}
    res = os.path.join(tmp, "res")
    for kind in ("layout", "drawable", "values"):
        src = os.path.join(HERE, kind)
        if not os.path.isdir(src):
            continue
        os.makedirs(os.path.join(res, kind))
        for f in sorted(os.listdir(src)):
            stem, ext = os.path.splitext(f)
            names[stem.lower()] = stem
            shutil.copy(os.path.join(src, f), os.path.join(res, kind, stem.lower() + (".xml" if ext == ".axml" else ext)))
    out = os.path.join(tmp, "gen")
    os.makedirs(out)
    # Only the package name of the app's manifest matters for the ids.
    package = re.search(r'package="([^"]+)"', open(os.path.join(ROOT, "Properties", "AndroidManifest.xml")).read()).group(1)
    open(os.path.join(tmp, "AndroidManifest.xml"), "w").write('<manifest package="%s"/>' % package)
    subprocess.run(["aapt", "package", "-f", "-m", "-J", out, "-M", os.path.join(tmp, "AndroidManifest.xml"),
                    "-S", res, "-I", os.path.join(tmp, "fw.apk")], check=True)
    java = open(next(os.path.join(d, f) for d, _, fs in os.walk(out) for f in fs if f == "R.java")).read()

lines = ["// Made by Resources/make_resource.py with aapt from the files in Resources/; do not edit.",
         "namespace " + NAMESPACE, "{", "    public partial class Resource", "    {"]
for kind, body in re.findall(r"public static final class (\w+) \{(.*?)\n    \}", java, re.S):
    lines += ["        public partial class " + kind[0].upper() + kind[1:], "        {"]
    for name, value in re.findall(r"public static final int (\w+)=(0x[0-9a-f]+);", body):
        lines.append("            public const int %s = %s;" % (names.get(name, name), value))
    lines += ["        }"]
lines += ["    }", "}", ""]
open(os.path.join(HERE, "Resource.designer.cs"), "w").write("\n".join(lines))
