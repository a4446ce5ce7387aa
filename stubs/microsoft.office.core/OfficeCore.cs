// Stand-in for the Microsoft Office core assembly (microsoft.office.core.dll). peltaza only checks that the file
// sits next to the exe before it hands a Word document to Microsoft.Office.Interop.Word, so it holds no types.
