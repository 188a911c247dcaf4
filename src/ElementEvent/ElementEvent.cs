namespace Workflow11.Designer.ElementEvent
{
    // Imported by ShapeFinish; holds no types yet.
}
