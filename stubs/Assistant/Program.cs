// Stand-in for the remote dialog assistant (no dialog engine is rebuilt): it repeats the text.
var app = WebApplication.Create(args);
var token = app.Configuration["token"];
app.MapPost("/api/NaturalDialogassistant/v1/Run", (HttpRequest request, Activity activity) =>
    request.Headers.Authorization != "Bearer " + token ? Results.Unauthorized()
    : string.IsNullOrEmpty(activity.Text) ? Results.BadRequest()
    : Results.Json(new Activity("message", "You said: " + activity.Text)));
app.Run();

record Activity(string Type, string Text);
