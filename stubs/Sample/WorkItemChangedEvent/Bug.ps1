# Sample script: prints the changed work item's id and title from the event on standard input.
$event = [xml]($input | Out-String)
$fields = $event.WorkItemChangedEvent.CoreFields
"Bug {0}: {1}" -f ($fields.IntegerFields.Field | ? ReferenceName -eq System.Id).NewValue, ($fields.StringFields.Field | ? ReferenceName -eq System.Title).NewValue
