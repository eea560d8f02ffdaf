////////////////////////
//AUTO-GENERATED
////////////////////////

// ConfigWriter.Generate output with no variables added; ConfigWriter saves and loads the fields
// of this class by name.

using UnityEngine;
using System.Collections;

public static class ConfCommon
{


}

